/*
 * Six match kinds: Contains, StartsWith and EndsWith, each also with an AnyCase form.
 */
namespace Rapid
{
    public enum StringSearchOptions
    {
        Contains,
        ContainsAnyCase,
        StartsWith,
        StartsWithAnyCase,
        EndsWith,
        EndsWithAnyCase
    }
}
