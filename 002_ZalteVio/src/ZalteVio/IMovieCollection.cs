namespace ZalteVio
{
    /// <summary>
    /// An app screen holding movies that the auto player and the movie manager go through.
    /// </summary>
    public interface IMovieCollection
    {
        MovieInfo[] MovieData { get; }

        void PlayMovie(MovieInfo video);
    }
}
