/*
 * Callback telling whether the entered parent-control code was correct.
 */
namespace ZalteVio
{
    public delegate void ParentControlUnlocked(bool codeCorrect);
}
