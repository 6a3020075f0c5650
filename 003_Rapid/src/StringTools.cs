using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Rapid;

namespace Rapid
{
	public static class StringTools
	{
		private const long n1k = 1024L;
		private const int n100 = 100;
		private const long n1m = 1048576L;
		private const long n100k = 100000L;
		private const long n1g = 1073741824L;
		private const long n100m = 100000000L;
		private const long n1t = 1099511627776L;

		public static bool IsWhiteSpaceOrNewLine(this char c)
		{
			switch(c)
			{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
				case '\f':
				case '\v':
					return true;
			}

			// The explicit cases answer the common characters quickly; the rest fall back to
			// Unicode whitespace.
			return Char.IsWhiteSpace(c);
		}

		public static bool IsPrintAndNotWhite(this char c)
		{
			switch(c)
			{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
				case '\f':
				case '\v':
					return false;
			}

			// Non-printing characters other than these are excluded by the control check.
			return !Char.IsControl(c);
		}

		public static bool IsTab(char c)
		{
			return c == '\t';
		}

		public static int ToDigit(this char c)
		{
			switch(c)
			{
				case '0': return 0;
				case '1': return 1;
				case '2': return 2;
				case '3': return 3;
				case '4': return 4;
				case '5': return 5;
				case '6': return 6;
				case '7': return 7;
				case '8': return 8;
				case '9': return 9;
			}

			// -1 tells callers that c is not a digit from 0 to 9; other Unicode digits also give
			// -1.
			return -1;
		}

		public static char ToChar(int digit)
		{
			switch(digit)
			{
				case 0: return '0';
				case 1: return '1';
				case 2: return '2';
				case 3: return '3';
				case 4: return '4';
				case 5: return '5';
				case 6: return '6';
				case 7: return '7';
				case 8: return '8';
				case 9: return '9';
			}

			// Values outside 0 to 9 give a space.
			return ' ';
		}

		/// <summary>
		/// Compare Char to another Char without regarding character casing
		/// </summary>
		public static bool EqualsAnyCase(char a, char b)
		{
			// Uses the current culture's lower-case rules.
			return Char.ToLower(a) == Char.ToLower(b);
		}

		/// <summary>
		/// Compares a String to another String without regarding character casing
		/// </summary>
		public static bool EqualsAnyCase(this string str, string other)
		{
			// Two null strings count as unequal.
			if(str == null || other == null || str.Length != other.Length)
				return false;
			for(int i=0;i<str.Length;i++)
			{
				if(!EqualsAnyCase(str[i], other[i]))
				{
					return false;
				}
			}
			return true;
		}

		public static bool Contains(this char[] str, char c)
		{
			for(int i=0, cnt=str.Length;i<cnt;i++)
			{
				if(str[i] == c)
					return true;
			}
			return false;
		}

		public static bool Contains(this string str, char c)
		{
			for(int i=0, cnt=str.Length;i<cnt;i++)
			{
				if(str[i] == c)
					return true;
			}
			return false;
		}

		public static bool ContainsAnyCase(this string str, char c)
		{
			// Only the simple upper and lower forms of c are compared, without culture rules on
			// the str side.
			var lower = Char.ToLower(c);
			var upper = Char.ToUpper(c);
			for(int i=0, cnt=str.Length;i<cnt;i++)
			{
				var l = str[i];
				if(l == lower || l == upper)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Case-insensitive substring test. search must have at least one character, since
		/// search[0] is read; an empty search throws.
		/// </summary>
		public static bool ContainsAnyCase(this string str, string search)
		{
			if(search.Length > str.Length)
				return false;

			// end is the number of start positions where search still fits, e.g. 3 for a
			// 5-character str and a 3-character search.
			var end = str.Length - search.Length + 1;
			var first = search[0];

			for(int i = 0; i < end; ++i)
			{
				var sC = Char.ToLower(str[i]);
				var c = Char.ToLower(first);

				if(sC == c)
				{
					bool match = true;
					for(int j = 1; j < search.Length; ++j)
					{
						sC = Char.ToLower(str[i + j]);
						c = Char.ToLower(search[j]);
						if(sC != c)
						{
							match = false;
							break;
						}
					}
					if(match)
						return true;
				}
			}
			return false;
		}

		public static bool ContainsAnyCase(this string str, string search, int searchStartIndex)
		{
			if(search.Length - searchStartIndex > str.Length)
				return false;

			var end = str.Length - (search.Length - searchStartIndex) + 1;
			// Only the part of search from searchStartIndex is matched, so the fit checks use
			// the length of that tail.
			var first = search[searchStartIndex];

			for(int i = 0; i < end; ++i)
			{
				var sC = Char.ToLower(str[i]);
				var c = Char.ToLower(first);

				if(sC == c)
				{
					bool match = true;
					for(int j = 1, k = searchStartIndex+1; k < search.Length; ++k, ++j)
					{
						sC = Char.ToLower(str[i + j]);
						c = Char.ToLower(search[k]);
						if(sC != c)
						{
							match = false;
							break;
						}
					}
					if(match)
						return true;
				}
			}
			return false;
		}

		public static int CountInstances(this string str, char character)
		{
			int ret = 0;
			for(int i=0, cnt = str.Length;i<cnt;i++)
			{
				if(str[i] == character)
					ret++;
			}
			return ret;
		}

		public static int CountInstances(this string str, char character, int start, int end)
		{
			int ret = 0;
			// start and end must lie inside str; end is exclusive.
			for(int i=start;i<end;i++)
			{
				if(str[i] == character)
					ret++;
			}
			return ret;
		}

		public static bool StartsWith(this string str, char c)
		{
			return str.Length == 0 ? false : str[0] == c;
		}

		public static bool EndsWith(this string str, char c)
		{
			return str.Length == 0 ? false : str[str.Length-1] == c;
		}

		public static bool StartsWithAnyCase(this string str, char c)
		{
			return str.Length == 0 ? false : Char.ToLower(str[0]) == Char.ToLower(c);
		}

		public static bool EndsWithAnyCase(this string str, char c)
		{
			return str.Length == 0 ? false : Char.ToLower(str[str.Length-1]) == Char.ToLower(c);
		}

		public static bool StartsWithAnyCase(this string str, string search)
		{
			if(search.Length > str.Length)
				return false;
			var eS = search.Length;
			for(int i=0;i<eS;i++)
			{
				if(Char.ToLower(str[i]) != Char.ToLower(search[i]))
					return false;
			}
			return true;
		}

		public static bool EndsWithAnyCase(this string str, string search)
		{
			if(search.Length > str.Length)
				return false;
			var eS = search.Length;
			for(int i=0, j=str.Length-eS;j<str.Length;j++,i++)
			{
				if(Char.ToLower(str[j]) != Char.ToLower(search[i]))
					return false;
			}
			return true;
		}

		public static bool CompareAt(this string str, int pos, string with, int withPos, 
			string ambigousChars)
		{
			var c = str[pos];
			var cc = with[withPos];
			// Two different characters are treated as equal only when both belong to the same
			// ambiguity set.
			return c == cc || (Contains(ambigousChars, c) && 
				Contains(ambigousChars, cc));
		}

		public static bool CompareAnyCaseAt(this string str, int pos, string with, int withPos, 
			string ambigousChars)
		{
			var c = str[pos];
			var cc = with[withPos];
			return c == cc || (ContainsAnyCase(ambigousChars, c) && ContainsAnyCase(ambigousChars, cc));
		}

		/// <summary>
		/// Replaces a string matching pattern. The pattern can be
		/// mixed with undefined characters.
		/// </summary>
		/// <returns>The ambigous.</returns>
		/// <param name="str">String.</param>
		/// <param name="match">Match.</param>
		/// <param name="with">With.</param>
		/// <param name="ambigousChars">Ambigous chars.</param>
		public static string ReplaceAmbigous(this string str, string match, string with, 
			string[] ambigousChars)
		{
			var sb = new StringBuilder(str.Length);
			ReplaceAmbigous(str, match, with, ambigousChars, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Replaces a string matching pattern. The pattern can be
		/// mixed with undefined characters.
		/// </summary>
		/// <param name="str">String.</param>
		/// <param name="match">Match.</param>
		/// <param name="with">With.</param>
		/// <param name="ambigousChars">Ambigous chars.</param>
		/// <param name="builder">Builder.</param>
		public static void ReplaceAmbigous(this string str, string match, string with, 
			string[] ambigousChars, StringBuilder builder)
		{
			// Replaces every occurrence of match, where at each position the two characters count
			// as equal if they are the same or if both appear in one of the ambigousChars strings.
			// An empty or null with removes the matches.
			bool doAppend = !string.IsNullOrEmpty(with);
			var matchEnd = match.Length;
			var appendSkip = Mathr.Max(matchEnd - 1, 0);
			var closed = str.Length;
			// i < end means a match must fit within str, so a match that ends exactly at the end
			// of str is also replaced.
			var end = closed - matchEnd + 1;
			for(int i = 0; i < closed; ++i)
			{
				bool replace = false;
				if(i < end)
				{
					replace = true;
					// Each pair of characters only needs one ambiguity group holding both, so with
					// no groups nothing ever matches.
					for(int j = 0; j < matchEnd; ++j)
					{
						bool match2 = false;
						for(int k = 0; k < ambigousChars.Length; ++k)
						{
							if(!CompareAt(str, i + j, match, j, ambigousChars[k]))
								continue;
							match2 = true;
							break;
						}
						if(match2)
							continue;
						replace = false;
						break;
					}
				}
				if(replace)
				{
					if(doAppend)
						builder.Append(with);
					// The loop adds the last step, so i lands just after the match and occurrences
					// do not overlap.
					i += appendSkip;
				}
				else
				{
					builder.Append(str[i]);
				}
			}
		}

		/// <summary>
		/// Removes all the characters from the string.
		/// </summary>
		public static void RemoveAll(this string str, string chars, StringBuilder builder)
		{
			for(int i=0;i<str.Length;i++)
			{
				var c = str[i];
				if(Contains(chars, c))
					continue;
				builder.Append(c);
			}
		}

		/// <summary>
		/// Removes all the characters from the string and returns the new string.
		/// </summary>
		public static string RemoveAll(this string str, string chars)
		{
			var sb = new StringBuilder(str.Length);
			RemoveAll(str, chars, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Filters all characters which do not exist in the allowed chars collection.
		/// </summary>
		public static void FilterAll(this string str, string allowedChars, StringBuilder builder)
		{
			for(int i=0;i<str.Length;i++)
			{
				var c = str[i];
				if(Contains(allowedChars, c))
					builder.Append(c);
			}
		}

		/// <summary>
		/// Filters all characters which do not exist in the allowed chars collection.
		/// </summary>
		public static string FilterAll(this string str, string allowedChars)
		{
			var sb = new StringBuilder(str.Length);
			FilterAll(str, allowedChars, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Filters all characters which do not exist in the allowed chars collection.
		/// </summary>
		public static void FilterSingleSequence(this string str, string allowedChars, StringBuilder builder)
		{
			bool passed = false;
			for(int i=0;i<str.Length;i++)
			{
				var c = str[i];
				if(Contains(allowedChars, c))
				{
					builder.Append(c);
					passed = true;
				}
				else if(passed)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Filters all characters which do not exist in the allowed chars collection.
		/// </summary>
		public static string FilterSingleSequence(this string str, string allowedChars)
		{
			var sb = new StringBuilder(str.Length);
			FilterSingleSequence(str, allowedChars, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Replaces all characters with other characters
		/// </summary>
		public static void Replace(this string str, string chars, char with, StringBuilder builder)
		{
			for(int i=0;i<str.Length;i++)
			{
				var c = str[i];
				builder.Append(Contains(chars, c) ? with : c);
			}
		}

		/// <summary>
		/// Replaces all characters with other characters
		/// </summary>
		public static string Replace(this string str, string chars, char with)
		{
			var sb = new StringBuilder(str.Length);
			Replace(str, chars, with, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Checks if a string matches the other string starting from index
		/// </summary>
		public static bool Match(this string str, ref int i, string search)
		{
			// Matches only as much of search as str has left, so a search running past the end of
			// str still returns true when its prefix matches. i moves forward on each matching
			// character and stops at a mismatch.
			int diff = str.Length - i;
			var end = Mathr.Min(search.Length, diff);
			for(int j=0;j<end;j++,i++)
			{
				if(str[i] != search[j])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a string matches the other string starting from pointer
		/// </summary>
		public static bool Match(this string str, int startIndex, string search)
		{
			// As with the other overloads, a search longer than the remainder of str matches on
			// its prefix alone.
			for(int j = 0, e = Mathr.Min(search.Length, str.Length-startIndex); j < e; ++j)
			{
				if(str[startIndex + j]!=search[j])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a string matches the other string starting from pointer
		/// </summary>
		public static bool Match(this string str, int startIndex, string search, int startSearch, int endSearch)
		{
			// Compares search from startSearch against str from startIndex, capped by endSearch.
			int diff = str.Length - startIndex;
			var end = Mathr.Min(search.Length, endSearch);
			if(end - startSearch > diff)
				return false;

			for(int i = startSearch; i < end; ++i)
			{
				if(str[startIndex + i - startSearch]!=search[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a string matches the other string starting from index
		/// </summary>
		public static bool MatchLowerCase(this string str, ref int i, string search)
		{
			// search must already be lower case: only the characters of str are lowered.
			var end = Mathr.Min(search.Length, str.Length-i);
			for(int j=0;j<end;j++,i++)
			{
				if(Char.ToLower(str[i]) != search[j])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a string matches the other string starting from index
		/// </summary>
		public static bool MatchAnyCase(this string str, ref int i, string search)
		{
			var end = Mathr.Min(search.Length, str.Length-i);
			for(int j=0;j<end;j++,i++)
			{
				if(Char.ToLower(str[i]) != Char.ToLower(search[j]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a string matches the other string starting from index
		/// </summary>
		public static bool MatchAnyCase(this string str, int i, string search)
		{
			var end = Mathr.Min(search.Length, str.Length-i);
			for(int j=0;j<end;j++,i++)
			{
				if(Char.ToLower(str[i]) != Char.ToLower(search[j]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if a newline character
		/// </summary>
		public static bool IsNewlineAtIndex(this string str, ref int index)
		{
			// A '\r' directly followed by '\n' is one line break; index is moved onto the '\n' so
			// callers that then step by one land after the pair.
			switch(str[index])
			{
				case '\n':
					return true;
				case '\r':
					var newIndex = index + 1;
					if(newIndex < str.Length && str[newIndex] == '\n')
					{
						index++;
					}
					return true;
			}
			return false;
		}

		/// <summary>
		/// Checks if a string only contains whitespace characters
		/// </summary>
		public static bool IsCompleteWhiteSpace(this string str)
		{
			for(int i=0, e=str.Length;i<e;i++)
			{
				if(!IsWhiteSpaceOrNewLine(str[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the index of a string, or -1 if not found. 
		/// </summary>
		public static int FindInString(this string text, string search, int index, int direction)
		{
			// A direction of zero would never move, so it returns -1 at once.
			if(direction == 0)
				return -1;

			// The loop runs while index is at most this limit, so a match that ends exactly at
			// the end of text is found too.
			int textLength = text.Length - search.Length;
			while(index >= 0 && index <= textLength)
			{
				bool match = true;
				for(int j = 0; j < search.Length; ++j)
				{
					if(text[index + j] != search[j])
					{
						match = false;
						break;
					}
				}
				if(match)
				{
					return index;
				}
				index += direction;
			}
			return -1;
		}

		/// <summary>
		/// Gets the line and column position for index for console log.
		/// </summary>
		public static bool LineInfoAtIndex(this string str, int index, out int line, out int position)
		{
			// Walks up to index and counts line breaks; line is 1-based, position counts only
			// printable characters. An index of 0 or less returns true with line -1 and position
			// 0.
			line = -1;
			position = 0;
			if(index <= 0)
				return true;

			line = 1;
			// Clamped so an index past the end does not read out of range.
			int end = Mathr.Min(index, str.Length - 1);
			int i = 0;
			for(; i <= end; ++i)
			{
				char c = str[i];
				switch(c)
				{
					case '\n':
						line++;
						position = 0;
						break;
					case '\r':
						// Ignore next \n char as this poriton is actually a line
						if(str.TryGet(i + 1, ' ') == '\n')
							i++;
						line++;
						position = 0;
						break;
					default:
						if(Char.IsControl(c))
							break;
						position++;
						break;
				}
			}

			// After the loop i is end + 1 or one more when a CR LF pair was skipped, so this is
			// false only when index runs well past the end of the string.
			if(i >= index - 1)
				return true;

			line = -1;
			return false;
		}


		public static string LineInfoAtIndex(this string str, int index)
		{
			int line = -1, position = -1;
			// When the index is out of range only the position is reported, without a line.
			return LineInfoAtIndex(str, index, out line, out position) ? 
				"Line: " + line + " Position: " + position : "Position: " + position;
		}

		/// <summary>
		/// Advances the index until the search character has been found. Returns true if found.
		/// </summary>
		public static bool ScanUntil(this string str, ref int i, char search)
		{
			while(i < str.Length)
			{
				if(str[i] == search)
					return true;
				++i;
			}
			return false;
		}

		/// <summary>
		/// Advances the index until the search character has been found. Returns true if found.
		/// </summary>
		public static bool ScanLowerCaseUntil(this string str, ref int i, char search)
		{
			while(i < str.Length)
			{
				if(Char.ToLower(str[i]) == search)
					return true;
				++i;
			}
			return false;
		}

		/// <summary>
		/// Advances the index until new line found
		/// </summary>
		/// <returns><c>true</c>, if until new line was scanned, <c>false</c> otherwise.</returns>
		/// <param name="str">Source.</param>
		/// <param name="i">Pointer.</param>
		public static bool ScanUntilNewline(this string str, ref int i)
		{
			while(i < str.Length)
			{
				if(IsNewlineAtIndex(str, ref i))
				{
					return true;
				}
				++i;
			}
			return false;
		}

		/// <summary>
		/// Advances the index while the search character is found. Returns the amount of skipped characters.
		/// </summary>
		public static int ScanWhile(this string str, ref int i, char search)
		{
			int skipped = 0;
			while(i < str.Length)
			{
				if(str[i] != search)
					return skipped;
				++i;
				++skipped;
			}
			return skipped;
		}

		public static int ScanWhile(this string str, ref int i, string search)
		{
			// An empty or null set of characters skips nothing.
			if(string.IsNullOrEmpty(search))
				return 0;
			int skipped = 0;
			while(i < str.Length)
			{
				if(!Contains(search, str[i]))
					return skipped;
				++i;
				++skipped;
			}
			return skipped;
		}

		/// <summary>
		/// Advances the index while the search character is found. Returns the amount of skipped characters.
		/// </summary>
		public static int ScanLowerCaseWhile(this string str, ref int i, char search)
		{
			int skipped = 0;
			while(i < str.Length)
			{
				if(Char.ToLower(str[i]) != search)
					return skipped;
				++i;
				++skipped;
			}
			return skipped;
		}

		public static int ScanLowerCaseWhile(this string str, ref int i, string search)
		{
			if(string.IsNullOrEmpty(search))
				return 0;
			int skipped = 0;
			while(i < str.Length)
			{
				// search should hold lower-case characters, since each character of str is lowered
				// first.
				if(!Contains(search, Char.ToLower(str[i])))
					return skipped;
				++skipped;
				++i;
			}
			return skipped;
		}

		public static bool FindMatch(this string str, string search, StringSearchOptions options)
		{
			if(string.IsNullOrEmpty(search))
				return false;
			switch(options)
			{
				case StringSearchOptions.Contains:
					return str.Contains(search);
				case StringSearchOptions.ContainsAnyCase:
					return ContainsAnyCase(str, search);
				case StringSearchOptions.StartsWith:
					return str.StartsWith(search);
				case StringSearchOptions.StartsWithAnyCase:
					return StartsWithAnyCase(str, search);
				case StringSearchOptions.EndsWith:
					return str.EndsWith(search);
				case StringSearchOptions.EndsWithAnyCase:
					return EndsWithAnyCase(str, search);
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns the index of end character. If it doesn't exists returns -1.
		/// Returns -1 if end character was not found.
		/// </summary>
		/// <returns>End character index, or -1.</returns>
		/// <param name="content">Content.</param>
		/// <param name="result">Result.</param>
		/// <param name="separator">Separator.</param>
		/// <param name="startIndex">Start index.</param>
		public static int ExtractBetween(this string content, out string result, char separator, int startIndex)
		{
			return ExtractBetween(content, out result, separator, separator, startIndex);
		}

		/// <summary>
		/// Returns the index of end character. If it doesn't exists returns -1.
		/// Returns -1 if end character was not found.
		/// </summary>
		/// <returns>The index of end character. Or -1.</returns>
		/// <param name="content">Content.</param>
		/// <param name="result">Result.</param>
		/// <param name="startCharacter">Start character.</param>
		/// <param name="endCharacter">End character.</param>
		/// <param name="startIndex">Start index.</param>
		public static int ExtractBetween(this string content, out string result, char startCharacter, char endCharacter, int startIndex)
		{
			var sb = new StringBuilder(32);
			var ret = ExtractBetween(content, sb, startCharacter, endCharacter, startIndex);
			result = ret >= 0 ? sb.ToString() : string.Empty;
			return ret;
		}

		public static int ExtractBetween(this string content, StringBuilder result, char startCharacter, char endCharacter, int startIndex)
		{
			// Finds the first startCharacter at or after startIndex and copies characters up to
			// the next endCharacter, returning that end index. The first startCharacter decides;
			// no later one is tried.
			for(int i=startIndex;i<content.Length;i++)
			{
				var c = content[i];
				if(c != startCharacter)
					continue;
				for(int j=i+1;j<content.Length;j++)
				{
					var ch = content[j];
					if(ch == endCharacter)
					{
						return j;
					}
					// Characters are appended before the end is known, so when -1 is returned the
					// builder still holds the partial text. The string overload below hides this
					// by returning an empty string.
					result.Append(ch);
				}
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// Gets the last word from a string.
		/// </summary>
		public static string GetLastWord(this string str, char stopCharacter)
		{
			StringBuilder sb = new StringBuilder(32);
			ReadLastWord(str, stopCharacter, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Gets the last word from a string.
		/// </summary>
		public static void ReadLastWord(this string str, char stopCharacter, StringBuilder builder)
		{
			// Without the stop character the whole string is copied, since pos falls to -1 and
			// then counts up from 0.
			var pos = str.Length - 1;
			for(;pos >= 0; --pos)
			{
				if(str[pos] == stopCharacter)
				{
					pos++;
					break;
				}
			}

			for(; pos < str.Length; pos++) builder.Append(str[pos]);
		}

		/// <summary>
		/// Reads to the end of the string until the search character has been found
		/// Returns true if found.
		/// </summary>
		public static bool ReadUntil(this StringBuilder builder, ref int i, int end, string str, char search, bool ignoreWhiteSpace)
		{
			while(i < end)
			{
				char c = str[i];
				if(c == search)
				{
					return true;
				}
				else if(ignoreWhiteSpace && IsWhiteSpaceOrNewLine(c))
				{
					++i;
					continue;
				}
				builder.Append(c);
				++i;
			}
			return false;
		}

		/// <summary>
		/// Reads to the end of the string until an any search characters has been found.
		/// Returns true if found.
		/// </summary>
		public static bool ReadUntilAny(this StringBuilder builder, ref int i, int end, string str, string searchChars, bool ignoreWhiteSpace)
		{
			while(i < end)
			{
				char c = str[i];
				if(Contains(searchChars, c)) 
				{
					return true;
				}
				else if(ignoreWhiteSpace && IsWhiteSpaceOrNewLine(c))
				{
					++i;
					continue;
				}
				builder.Append(c);
				++i;
			}
			return false;
		}

		/// <summary>
		/// Reads the until a string match has been found.
		/// </summary>
		/// <returns><c>true</c>, if until match was read, <c>false</c> otherwise.</returns>
		/// <param name="builder">Builder.</param>
		/// <param name="i">The index.</param>
		/// <param name="end">End.</param>
		/// <param name="str">String.</param>
		/// <param name="searchChars">Search chars.</param>
		/// <param name="ignoreWhiteSpace">If set to <c>true</c> ignore white space.</param>
		public static bool ReadUntilMatch(this StringBuilder builder, ref int i, int end, string str, string searchChars, bool ignoreWhiteSpace)
		{
			// Stops on the first character of searchChars and, on a full match, leaves i on the
			// last character of the match. searchChars must not be empty.
			while(i < end)
			{
				char c = str[i];
				if(searchChars[0] == c)
				{
					// Match leaves i in place, so after a partial match the characters are still
					// read one by one below.
					if(Match(str, i, searchChars))
					{
						i = i + (searchChars.Length - 1);
						return true;
					}
				}
				if(ignoreWhiteSpace && IsWhiteSpaceOrNewLine(c))
				{
					++i;
					continue;
				}
				builder.Append(c);
				++i;
			}
			return false;
		}

		/// <summary>
		/// Reads to the end of the string until the search character has been found
		/// Returns true if found.
		/// </summary>
		public static bool ReadLowerCaseUntil(this StringBuilder builder, ref int i, int end, string str, char search, bool ignoreWhiteSpace)
		{
			while(i < end)
			{
				// Characters are lowered before comparing and appending, so search and the output
				// are lower case.
				char c = Char.ToLower(str[i]);
				if(c == search)
				{
					return true;
				}
				else if(ignoreWhiteSpace && IsWhiteSpaceOrNewLine(c))
				{
					++i;
					continue;
				}
				builder.Append(c);
				++i;
			}
			return false;
		}

		/// <summary>
		/// Reads the lower case until match has been found.
		/// </summary>
		/// <returns><c>true</c>, if lower case until match was read, <c>false</c> otherwise.</returns>
		/// <param name="builder">Builder.</param>
		/// <param name="i">The index.</param>
		/// <param name="end">End.</param>
		/// <param name="str">String.</param>
		/// <param name="searchChars">Search chars.</param>
		/// <param name="ignoreWhiteSpace">If set to <c>true</c> ignore white space.</param>
		public static bool ReadLowerCaseUntilMatch(this StringBuilder builder, ref int i, int end, string str, string searchChars, bool ignoreWhiteSpace)
		{
			while(i < end)
			{
				char c = Char.ToLower(str[i]);
				if(searchChars[0] == c)
				{
					int j = i;
					if(MatchLowerCase(str, ref j, searchChars))
					{
						i = i + (searchChars.Length - 1);
						return true;
					}
				}
				if(ignoreWhiteSpace && IsWhiteSpaceOrNewLine(c))
				{
					++i;
					continue;
				}
				builder.Append(c);
				++i;
			}
			return false;
		}

		/// <summary>
		/// Trims the end of given StringBuilder.
		/// </summary>
		public static void TrimEnd(this StringBuilder builder, string trimCharacters)
		{
			// Cuts the builder after its last character not in trimCharacters; when every
			// character is a trim character the builder is emptied.
			for(int i = builder.Length - 1; i >= 0; i--)
			{
				if(!Contains(trimCharacters, builder[i]))
				{
					builder.Length = i + 1;
					return;
				}
			}
			builder.Length = 0;
		}

		/// <summary>
		/// Returns the StringBuilder as String trimmed from the given characters on both ends.
		/// </summary>
		public static string ToStringTrimmed(this StringBuilder builder, string trimCharacters)
		{
			if(builder.Length <= 0)
				return string.Empty;

			var sb = new StringBuilder(builder.Length);
			int start = 0;
			for(;start<builder.Length;start++)
			{
				if(!Contains(trimCharacters, builder[start]))
				{
					break;
				}
			}
			for(int i=start;i<builder.Length;i++)
				sb.Append(builder[i]);
			// The copy already holds everything from start, so only trailing trim characters still
			// need cutting.
			if(!Contains(trimCharacters, builder[builder.Length-1]))
				return sb.ToString();
			for(int i=builder.Length-2;i>=start;i--)
			{
				if(!Contains(trimCharacters, builder[i]))
				{
					// sb starts at offset start in builder, so the new length is the builder index
					// plus one, minus start.
					sb.Length = i + 1 - start;
					return sb.ToString();
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts all given items to strings and returns a string representing all items in given collection.
		/// </summary>
		public static string ToString<T>(this IList<T> array, char separator = ' ')
		{
			if(array == null || array.Count <= 0)
				return string.Empty;
			if(array.Count == 1)
				return array[0].ToString();
			var builder = new StringBuilder(128);
			for(int i=0;i<array.Count-1;i++)
			{
				builder.Append(array[i]);
				builder.Append(separator);
			}
			builder.Append(array[array.Count-1]);
			return builder.ToString();
		}

		/// <summary>
		/// Returns a string representing the given dictionary.
		/// </summary>
		public static string ToString<TKey, TValue>(Dictionary<TKey, TValue> dict, char separator = ' ')
		{
			var result = new StringBuilder(512);
			result.Append('{');
			int i = 0;
			int dictCount = dict.Count - 1;
			foreach(var pair in dict)
			{
				result.Append(pair.Key);
				result.Append('=');
				result.Append(pair.Value);
				// Every pair but the last gets a separator, e.g. "{a=1 b=2}".
				if(i++ < dictCount)
					result.Append(separator);
			}
			result.Append('}');
			return result.ToString();
		}

		/// <summary>
		/// Compares the current status of a StringBuilder with another string
		/// </summary>
		/// <returns><c>true</c>, if string was equalsed, <c>false</c> otherwise.</returns>
		/// <param name="builder">Builder.</param>
		/// <param name="str">String.</param>
		public static bool EqualsString(this StringBuilder builder, string str)
		{
			// An empty string never matches, even when the builder is also empty.
			if(string.IsNullOrEmpty(str))
				return false;
			if(builder.Length != str.Length)
				return false;
			for(int i = 0; i < builder.Length; ++i)
			{
				if(builder[i] != str[i])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Compares the current status of a StringBuilder with another string without caring about casing mismatch
		/// </summary>
		/// <returns><c>true</c>, if string was equalsed, <c>false</c> otherwise.</returns>
		/// <param name="builder">Builder.</param>
		/// <param name="str">String.</param>
		public static bool EqualsStringAnyCase(this StringBuilder builder, string str)
		{
			if(string.IsNullOrEmpty(str))
				return false;
			if(builder.Length != str.Length)
				return false;
			for(int i = 0; i < builder.Length; ++i)
			{
				if(Char.ToLower(builder[i]) != Char.ToLower(str[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Removes given characters from string and returns the filtered string.
		/// </summary>
		public static string RemoveCharactersInString(string text, string characters)
		{
			return RemoveCharactersInString(text, characters, 0, text.Length);
		}

		/// <summary>
		/// Removes given characters from string and returns the filtered string.
		/// </summary>
		public static string RemoveCharactersInString(string text, string characters, int startIndex, int endIndex)
		{
			var sb = new StringBuilder(text.Length);
			for(int i = startIndex; i < endIndex; i++)
			{
				var c = text[i];
				bool contains = false;
				for(int j = 0; j < characters.Length; ++j)
				{
					if(c != characters[j])
						continue;
					contains = true;
					break;
				}
				if(contains)
					continue;
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends only given characters to string. 
		/// </summary>
		public static void AppendFiltered(this StringBuilder str, string value, string filter, bool letThroughContaining, bool caseSensitive)
		{
			// letThroughContaining picks the mode: true keeps only characters in filter, false
			// keeps only those not in it.
			if(caseSensitive)
			{
				for(int i = 0; i < value.Length; ++i)
				{
					var c = value[i];
					if(Contains(filter, c) == letThroughContaining)
						str.Append(c);
				}
			}
			else
			{
				for(int i = 0; i < value.Length; ++i)
				{
					var c = value[i];
					if(ContainsAnyCase(filter, c) == letThroughContaining)
						str.Append(c);
				}
			}
		}

		/// <summary>
		/// Capitalizes the first character of the string.
		/// </summary>
		public static string CapitalizeWord(string name)
		{
			return string.IsNullOrEmpty(name) ? string.Empty : 
				Char.IsLower(name[0]) ? Char.ToUpper(name[0]) + name.Substring(1) : name;
		}

		/// <summary>
		/// Decapitalizes the first character of the string.
		/// </summary>
		public static string DeCapitalizeWord(string name)
		{
			return string.IsNullOrEmpty(name) ? string.Empty : 
				Char.IsUpper(name[0]) ? Char.ToLower(name[0]) + name.Substring(1) : name;
		}

		/// <summary>
		/// Gets a formatted Camel Case string
		/// </summary>
		public static string FormatCamelCase(string str)
		{
			var sb = new StringBuilder();
			FormatCamelCase(str, sb);
			return sb.ToString();
		}

		public static void FormatCamelCase(this string str, StringBuilder result)
		{
			// Inserts spaces before capitals that start a word, so "HTMLParser" becomes "HTML
			// Parser" and "myValue" becomes "My Value". repetitions counts the characters in the
			// current word.
			int repetitions = 0;
			bool consecutive = false;
			for(int i=0;i<str.Length;i++)
			{
				var c = str[i];
				if(Char.IsUpper(c))
				{
					if(consecutive)
					{
						result.Append(c);
						repetitions++;
					}
					else
					{
						if(repetitions > 0)
						{ 
							result.Append(' ');
							repetitions = 0;
						}
						result.Append(c);
					}
					consecutive = true;
					continue;
				}
				else
				{
					// After a run of capitals, the last capital starts the lowercase word, so a
					// space is placed in front of it.
					if(consecutive && repetitions > 1)
					{
						var last = result[result.Length-1];
						result.Length -= 1;
						result.Append(' ');
						repetitions = 0;
						result.Append(last);
					}
					consecutive = false;
					// The first character of a word is upper-cased, so a leading lowercase letter
					// gets a capital.
					result.Append(repetitions == 0 && (i == 0 || !Char.IsUpper(str[i - 1])) ? Char.ToUpper(c) : c);
					repetitions++;
				}
			}
		}

		public static void FormatCamelCase(this string str, ICollection<string> resultWords)
		{
			bool consecutive = false;
			StringBuilder builder = new StringBuilder();
			for(int i=0;i<str.Length;i++)
			{
				var c = str[i];
				if(Char.IsUpper(c))
				{
					if(consecutive)
					{
						builder.Append(c);
					}
					else
					{
						if(builder.Length > 0)
						{
							resultWords.Add(builder.ToString());
							builder.Length = 0;
						}
						builder.Append(c);
					}
					consecutive = true;
					continue;
				}
				else
				{
					// Same split as above: in "XMLFile" the 'F' moves into the next word, giving
					// "XML" and "File".
					if(consecutive && builder.Length > 1)
					{
						var last = builder[builder.Length-1];
						builder.Length -= 1;
						resultWords.Add(builder.ToString());
						builder.Length = 0;
						builder.Append(last);
					}
					consecutive = false;
					builder.Append(builder.Length == 0 ? Char.ToUpper(c) : c);
				}
			}
			if(builder.Length > 0)
			{
				resultWords.Add(builder.ToString());
			}
		}

		/// <summary>
		/// Wraps a string in given width.
		/// </summary>
		public static string WordWrap(string text, int wrapWidth, int startIndex = 0)
		{
			// The capacity is only a starting size; the builder still grows as needed.
			var result = new StringBuilder(Mathr.ClosestPowerOfTwo(text.Length + 128));
			WordWrap(text, result, wrapWidth, startIndex);
			return result.ToString();
		}

		/// <summary>
		/// Wraps a string in given width.
		/// Returns the amount of rows used.
		/// </summary>
		public static int WordWrap(this string text, StringBuilder result, int wrapWidth, int startIndex = 0, int tabWidth = 4)
		{
			// Copies text into result while counting visible columns; tabs count as tabWidth and
			// control characters as zero. When the width is reached, the last space is turned into
			// a line break, or a '-' and a line break are inserted if there is no space.
			var rows = 0;
			var lineWidth = 0;
			var lastWordIndex = 0;
			for(int i = Mathr.Max(startIndex, 0); i < text.Length; ++i)
			{
				// A CR LF pair moves i onto the LF, so the pair becomes one line break and the
				// column count restarts.
				if(text.IsNewlineAtIndex(ref i))
				{
					lineWidth = 0;
					lastWordIndex = 0;
					result.AppendLine();
					continue;
				}

				var c = text[i];
				if(IsTab(c))
				{
					lineWidth += tabWidth;
				}
				else if(!Char.IsControl(c))
				{
					lineWidth++;
				}

				if(lineWidth >= wrapWidth)
				{
					++rows;
					// lastWordIndex is the position of the last space in result.
					if(lastWordIndex > 0)
					{
						// After breaking at the space, the new line already holds the characters
						// after it, so its width becomes their count.
						lineWidth = result.Length - lastWordIndex;
						result[lastWordIndex] = '\n';
					}
					else
					{
						result.Append('-');
						result.AppendLine();
						lineWidth = 0;
					}
					// Only one break per space: the same space is never reused.
					lastWordIndex = 0;
				}

				result.Append(c);
				if(c == ' ')
					lastWordIndex = result.Length - 1;
			}
			// Counts only wrap breaks, not the line breaks already in the text.
			return rows;
		}

		/// <summary>
		/// Gets a character in the String if exists. Otherwise returns defaultChar
		/// </summary>
		/// <returns>The char.</returns>
		/// <param name="str">String.</param>
		/// <param name="index">Index.</param>
		/// <param name="defaultChar">Default char.</param>
		public static char TryGet(this string str, int index, char defaultChar = ' ')
		{
			// Out-of-range indexes, including negative ones, return defaultChar instead of
			// throwing.
			return index < str.Length && index >= 0 ? str[index] : defaultChar;
		}

		/// <summary>
		/// Repeats given character to be given characters long.
		/// </summary>
		/// <returns>The repeated character string.</returns>
		/// <param name="c">C.</param>
		/// <param name="times">Times.</param>
		public static string Repeat(char c, int times)
		{
			// Negative times fall through to the loop with capacity set below zero, which
			// StringBuilder rejects.
			switch(times)
			{
				case 0:
					return string.Empty;
				case 1:
					return c.ToString();
			}
			StringBuilder builder = new StringBuilder(times);
			for(int i = 0; i < times; ++i)
				builder.Append(c);
			return builder.ToString();
		}

		/// <summary>
		/// Repeats given string given times.
		/// </summary>
		/// <returns>The repeated string.</returns>
		/// <param name="str">String.</param>
		/// <param name="times">Times.</param>
		public static string Repeat(string str, int times)
		{
			// The capacity is set from times, not the total length; it is only a starting size.
			StringBuilder builder = new StringBuilder(times);
			for(int i = 0; i < times; ++i)
				builder.Append(str);
			return builder.ToString();
		}

		/// <summary>
		/// Appends given character given times.
		/// </summary>
		/// <param name="builder">Builder.</param>
		/// <param name="c">Character.</param>
		/// <param name="times">Times.</param>
		public static void AppendRepeat(this StringBuilder builder, char c, int times)
		{
			for(int i = 0; i < times; ++i)
				builder.Append(c);
		}
		/// <summary>
		/// Appends given string given times.
		/// </summary>
		/// <param name="builder">Builder.</param>
		/// <param name="str">String.</param>
		/// <param name="times">Times.</param>
		public static void AppendRepeat(this StringBuilder builder, string str, int times)
		{
			for(int i = 0; i < times; ++i)
				builder.Append(str);
		}

		/// <summary>
		/// Appends a tabbed version of the given string to the builder.
		/// </summary>
		public static void AppendTabbed(this StringBuilder builder, int preTabs, string str)
		{
			builder.AppendRepeat('\t', preTabs);
			builder.Append(str);
		}

		/// <summary>
		/// Appends a tabbed version of the given string to the builder as new line string builder.
		/// </summary>
		public static void AppendLineTabbed(this StringBuilder builder, int preTabs, string str)
		{
			builder.AppendRepeat('\t', preTabs);
			builder.AppendLine(str);
		}

		/// <summary>
		/// Appends a tabbed version of the given text to the builder as a block of text that has the minimum amount of tabbing on it.
		/// </summary>
		public static void AppendTextChunkTabbed(this StringBuilder builder, int preTabs, string str)
		{
			// Removes the common leading indentation of a text block and indents it by preTabs.
			// The number of tabs before the first content sets how many are stripped from each
			// later line.
			builder.AppendRepeat('\t', preTabs);
			int pos = 0;
			// Leading tabs and blank lines are skipped together, so the tab count only measures
			// the first content line when the text opens without blank lines.
			str.ScanWhile(ref pos, "\t\r\n");
			int tabs = str.CountInstances('\t', 0, pos);
			for(; pos < str.Length; pos++)
			{
				if(str.IsNewlineAtIndex(ref pos))
				{
					// IsNewlineAtIndex leaves pos on the last character of the break, so this
					// steps past it; a break at the very end adds no empty trailing line.
					++pos;
					if(pos >= str.Length)
						return;
					builder.AppendLine();
					builder.AppendRepeat('\t', preTabs);
					// Starting at 1 makes this strip one tab fewer than it loops for; the check on
					// the character below removes one more whitespace character, which gives tabs
					// in total when the line is indented that far.
					for(int i = 1; i < tabs && pos < str.Length; ++pos, ++i)
					{
						if(str[pos] != '\t')
							break;
					}
					if(pos >= str.Length)
						return;
					// A line with less indentation keeps its first non-white character; a space in
					// that position is dropped.
					if(str[pos] == '\n' || str[pos] == '\r')
						--pos;
					else if(!Char.IsWhiteSpace(str[pos]))
						builder.Append(str[pos]);
					continue;
				}
				builder.Append(str[pos]);
			}
		}

		/// <summary>
		/// Returns a string of zeros to be the length of the number
		/// </summary>
		public static string GetNumberFormat(int number)
		{
			// Gives the digit count as zeros, e.g. 123 gives "000".
			return Repeat('0', Mathr.CountDigits(number));
		}

		/// <summary>
		/// Parse an integer from the string skipping any whitespace
		/// </summary>
		public static bool ParseInt(this string text, ref int i, out int value)
		{
			return ParseInt(text, ref i, text.Length, out value);
		}

		/// <summary>
		/// Parse an integer from the string skipping any whitespace
		/// </summary>
		public static bool ParseInt(this string text, ref int i, int end, out int value)
		{
			// Parses an optional leading '-', then digits; a '.' or ',' followed by a digit rounds
			// to the nearest whole number from that first fractional digit only, e.g. "12.7" gives
			// 13 and "-12.5" gives -13. On success i points past the consumed text.
			value = 0;
			bool negative = false;
			bool didMove = false;
			int ret = 0;
			int pos = 0;
			end = Mathr.Min(text.Length, end);
			while(i < end)
			{
				var c = text[i];
				if(!Char.IsDigit(c))
				{
					int val;
					switch(c)
					{
						case '-':
							if(pos == 0)
							{
								negative = true;
								++i;
								continue;
							}
							break;

						case '.':
						case ',':
							if(i < end - 1)
							{
								i++;
								c = text[i];
								// A separator followed by a non-digit fails the whole parse, so
								// "5.x" returns false rather than 5.
								val = StringTools.ToDigit(c);
								if(val == -1)
									return false;
								if(negative)
									ret = -ret;
								// ret was already negated above, so rounding away from zero
								// subtracts one for negatives: "-3.6" gives -4.
								value = val >= 5 ? (negative ? ret - 1 : ret + 1) : ret;
								while(i < end && Char.IsDigit(text[i])) i++;
								return true;
							}
							break;
					}
					// A non-digit before any digit or sign means there is no number here; after
					// digits it simply ends the number.
					if(pos == 0)
						return false;
					break;
				}
				else
				{
					int val = StringTools.ToDigit(c);
					pos++;
					if(didMove)
					{
						ret *= 10;
					}
					else if(val == 0)
					{
						++i;
						continue;
					}
					didMove = true;
					ret += val;
				}
				// No overflow check: more digits than an int holds wrap silently.
				i = i + 1;
			}

			value = negative ? -ret : ret;
			return true;
		}

		/// <summary>
		/// Parses a double from a string
		/// </summary>
		public static bool ParseDouble(this string text, ref int i, int end, out double value)
		{
			return ParseDouble(text, ref i, end, out value, new char[] { '.' }, null);
		}

		/// <summary>
		/// Parses a double from a string
		/// </summary>
		public static bool ParseDouble(this string text, ref int i, int end, out double value, char[] commas, char[] ignoreChars)
		{
			// Builds the integer part and the fractional part separately; the first character
			// found in commas switches to the fractional part, and only one such separator is
			// accepted.
			value = 0;
			bool negative = false;
			bool didMove = false;
			bool foundComma = false;
			bool foundDigit = false;
			double left = 0;
			double right = 0;
			double comma = 0.1;
			int skippedComma = 0;
			// pos starts at 1 and only grows with nonzero integer digits, so a '-' is accepted as
			// a sign only before the first one.
			int pos = 1;
			int ignoreCount = 0;
			end = Mathr.Min(text.Length, end);
			while(i < end)
			{
				var c = text[i];
				if(!Char.IsDigit(c))
				{
					if(!foundComma)
					{
						if(pos == 1 && c == '-')
						{
							negative = true;
							++i;
							continue;
						}
						else if(Contains(commas, c))
						{
							foundComma = true;
							++i;
							continue;
						}
					}
					// Characters in ignoreChars, such as digit grouping marks, are skipped
					// anywhere, including after the separator.
					if(ignoreChars != null && Contains(ignoreChars, c))
					{
						ignoreCount++;
						++i;
						continue;
					}
					break;
				}
				int val = StringTools.ToDigit(c);
				foundDigit = true;
				if(foundComma)
				{
					// Each fractional digit is weighted by a power of 0.1 built by repeated
					// multiplication, so "1.25" sums 0.2 + 0.05; rounding error can build up in
					// the last places.
					right += (comma * val);
					comma *= 0.1;
					skippedComma++;
					// Stops after 15 fractional digits, near the precision a double can hold; the
					// index stays on the digit that was not read.
					if(skippedComma > 15)
					{
						break;
					}
				}
				else
				{
					if(didMove)
					{
						left *= 10;
					}
					else if(val == 0)
					{
						++i;
						continue;
					}
					didMove = true;
					left += val;
					pos++;
				}
				i = i + 1;
			}

			var tmp = left + right;
			value = negative ? -tmp : tmp;
			// False when no digit was read, leaving value 0.
			return foundDigit;
		}

		/// <summary>
		/// Return the number of bytes as a readable string
		/// </summary>
		public static string FormatNumberOfBytes(long bytes)
		{
			// Each tier shows the whole units and one extra digit taken from the remainder, e.g.
			// 1536 bytes gives 1 k plus (512 / 100) = 5, so "1.5 k ~".
			var absBytes = Mathr.Abs(bytes);
			if(absBytes >= n1t)
			{
				// This tier takes the remainder and divides it by a hundred gigabytes, the same
				// ratio to the unit as the kilobyte tier.
				long dec = (bytes % n1t) / (n1g * n100);
				return (bytes / n1t) + (dec != 0 ? "." + dec: string.Empty) + " t ~";
			}
			if(absBytes >= n1g)
			{
				// The remainder is divided by a decimal power, not a tenth of the binary unit, so
				// the extra digit is not a true tenth; for 1.5 GiB the remainder 536870912 /
				// 100000000 gives "1.5 g ~".
				long dec = (bytes % n1g) / n100m;
				return (bytes / n1g) + (dec != 0 ? "."+dec : string.Empty) + " g ~";
			}
			if(absBytes >= n1m)
			{
				long dec = (bytes % n1m) / n100k;
				return (bytes / n1m) + (dec != 0 ? "." + dec : string.Empty) + " m ~";
			}
			if(absBytes >= n1k)
			{
				// Same scheme for kilobytes: remainder 0..1023 divided by 100 gives a digit 0..10.
				int dec = (int)(bytes % n1k) / n100;
				return (bytes / n1k) + (dec != 0 ? "." + dec : string.Empty) + " k ~";
			}
			// Below 1024 the exact byte count is returned without a unit.
			return bytes.ToString();
		}

		/// <summary>
		/// Formats the given seconds in a timespan format (00:00:00)
		/// </summary>
		public static string FormatTimeSpan(double seconds)
		{
			var sb = new StringBuilder(16);
			FormatTimeSpan(sb, seconds);
			return sb.ToString();
		}

		/// <summary>
		/// Formats the given seconds in a timespan format (00:00:00)
		/// </summary>
		public static void FormatTimeSpan(StringBuilder str, double seconds)
		{
			FormatTimeSpan(str, seconds, "00.00", null, "00", null, "00", null, ':');
		}

		/// <summary>
		/// Formats the given seconds in a customized timespan format
		/// </summary>
		public static void FormatTimeSpan(StringBuilder str, double seconds, 
			string secondsFormat, string secondsPost, 
			string minutesFormat, string minutesPost, 
			string hoursFormat, string hoursPost, char separator = ' ')
		{
			// Under a minute only the seconds are written, using secondsFormat, e.g. 42.5 gives
			// "42.50" with the default format.
			if(seconds < 60)
			{
				str.Append(seconds.ToString(secondsFormat));
				if(!string.IsNullOrEmpty(secondsPost))
					str.Append(secondsPost);
			}
			else
			{
				int minutes = 0;
				if(seconds >= 3600f)
				{
					// For an hour or more, hours and the minutes inside the last hour are split
					// out; 3725 seconds gives 1 hour and 2 minutes.
					int hours = Mathr.Max(Mathr.FloorInt(seconds / 3600f), 1);
					minutes = Mathr.FloorInt((seconds % 3600f) / 60f);
					str.Append(hours.ToString(hoursFormat));
					if(!string.IsNullOrEmpty(hoursPost))
						str.Append(hoursPost);
				}
				else
				{
					// Between one and sixty minutes the minutes are at least 1, so a separator is
					// never written before them; 90 seconds with the default format gives
					// "01:30.00".
					minutes = Mathr.Max(Mathr.FloorInt(seconds / 60f), 1);
				}
				if(minutes > 0 || seconds >= 3600)
				{
					// The separator before minutes is only needed when hours were written first. A
					// zero char means no separator.
					if(seconds >= 3600 && separator != 0)
						str.Append(separator);
					str.Append(minutes.ToString(minutesFormat));
					if(!string.IsNullOrEmpty(minutesPost))
						str.Append(minutesPost);
				}
				// Whole seconds that are exactly zero are left out, so 3600 seconds prints only
				// "01:00" for the hour and minutes with the default format.
				seconds %= 60;
				if(seconds > 0)
				{
					if(separator != 0)
						str.Append(separator);
					str.Append(seconds.ToString(secondsFormat));
					if(!string.IsNullOrEmpty(secondsPost))
						str.Append(secondsPost);
				}
			}
		}

		public static string BuildPath(string a, string b)
		{
			char sD = Path.DirectorySeparatorChar;
			return a + sD + b;
		}

		public static string BuildPath(string a, string b, string c)
		{
			char sD = Path.DirectorySeparatorChar;
			return a + sD + b + sD + c;
		}

		public static string BuildPath(string a, string b, string c, string d)
		{
			char sD = Path.DirectorySeparatorChar;
			// Parts are joined exactly as given; a part that already ends in a separator produces
			// a doubled one.
			StringBuilder str = new StringBuilder(a);
			str.Append(sD);
			str.Append(b);
			str.Append(sD);
			str.Append(c);
			str.Append(sD);
			str.Append(d);
			return str.ToString();
		}

		public static string BuildPath(string a, string b, string c, string d, string e)
		{
			char sD = Path.DirectorySeparatorChar;
			StringBuilder str = new StringBuilder(a);
			str.Append(sD);
			str.Append(b);
			str.Append(sD);
			str.Append(c);
			str.Append(sD);
			str.Append(d);
			str.Append(sD);
			str.Append(e);
			return str.ToString();
		}

		public static string BuildPath(string a, string b, string c, string d, string e, string f)
		{
			char sD = Path.DirectorySeparatorChar;
			StringBuilder str = new StringBuilder(a);
			str.Append(sD);
			str.Append(b);
			str.Append(sD);
			str.Append(c);
			str.Append(sD);
			str.Append(d);
			str.Append(sD);
			str.Append(e);
			str.Append(sD);
			str.Append(f);
			return str.ToString();
		}

		public static string BuildPath(string a, string b, string c, string d, string e, string f, string g)
		{
			char sD = Path.DirectorySeparatorChar;
			StringBuilder str = new StringBuilder(a);
			str.Append(sD);
			str.Append(b);
			str.Append(sD);
			str.Append(c);
			str.Append(sD);
			str.Append(d);
			str.Append(sD);
			str.Append(e);
			str.Append(sD);
			str.Append(f);
			str.Append(sD);
			str.Append(g);
			return str.ToString();
		}

		public static string BuildPath(IEnumerable<string> subPaths)
		{
			// Both overloads give the same result; a collection that is an IList uses the indexed
			// version.
			char sD = Path.DirectorySeparatorChar;
			StringBuilder str = new StringBuilder();
			foreach(var pth in subPaths)
			{
				str.Append(pth);
				str.Append(sD);
			}
			// A separator is added after every part, and the last one is removed, so an empty
			// sequence gives an empty string.
			if(str.Length > 0)
				str.Remove(str.Length-1, 1);
			return str.ToString();
		}

		public static string BuildPath(IList<string> subPaths)
		{
			char sD = Path.DirectorySeparatorChar;
			if(subPaths.Count == 0)
				return string.Empty;
			// One part comes back unchanged, with no separator added.
			if(subPaths.Count == 1)
				return subPaths[0];

			StringBuilder str = new StringBuilder();
			for(int i=0;i<subPaths.Count-1;i++)
			{
				str.Append(subPaths[i]);
				str.Append(sD);
			}
			str.Append(subPaths[subPaths.Count-1]);
			return str.ToString();
		}
	}
}
