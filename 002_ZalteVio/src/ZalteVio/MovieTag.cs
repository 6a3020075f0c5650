/*
 * Holds the MovieInfo a movie icon stands for, read back on click.
 */
using Rapid.Unity;
using ZalteVio.Movies;

namespace ZalteVio
{
    public class MovieTag : MonoExtended
    {
        public MovieInfo Data { get; set; }
    }
}
