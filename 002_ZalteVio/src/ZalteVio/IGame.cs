using Rapid.Input;

namespace ZalteVio
{
    /// <summary>
    /// A game an app root loads, runs and quits; it takes the pointers the app passes on.
    /// </summary>
    public interface IGame : IPointerHandler
    {
        GameQuit OnQuit { get; set; }

        void LoadGame();
        void UnloadGame();
        void ResetGame();
        void StartGame();
        void Pause();
        void UnPause();
        void QuitGame();
        void SetActive(bool active);
    }
}
