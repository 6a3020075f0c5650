using System.IO;

namespace Rapid.IO
{
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// The path from this directory to the other, with a leading separator ("/a/b"); empty
		/// for the same directory.
		/// </summary>
		public static string GetPathTo(this DirectoryInfo from, DirectoryInfo to)
		{
			string path = Path.GetRelativePath(from.FullName, to.FullName);
			return path == "." ? "" : Path.DirectorySeparatorChar + path;
		}
	}
}
