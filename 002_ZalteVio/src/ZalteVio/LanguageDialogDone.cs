/*
 * Callback with no arguments, raised when the language dialog finishes.
 */
namespace ZalteVio
{
    public delegate void LanguageDialogDone();
}
