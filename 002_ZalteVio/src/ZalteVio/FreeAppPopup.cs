/*
 * Popup that offers a free app, shown through the static Show method in place of a trailer on some
 * calls. A PlayerPrefs counter decides between showing the popup and streaming the trailer. Once
 * the key exists and the store reports a purchase, the trailer always plays. Otherwise the popup
 * appears on the first call and then every fifth call: calls 2 to 5 raise the counter from 1 to 5
 * and play the trailer, and call 6 finds 5, resets it to 1 and shows the popup again.
 */
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using UnityEngine;

namespace ZalteVio
{
    public class FreeAppPopup : MonoExtended, IGuiEventReciever
    {
        public const string ServerUrl = "http://203.0.113.7/free_movies/";
        public const string FreeMovieClickedCounter = "movieclickedcounter";

        public EaseAnimator2 Animator;
        public ColorTweener Fade;
        public StoreBase Store;
        
        public string TargetUrlAndroid;
        public string TargetUrlIOs;
        public string TrailerUrl = "Trailer_English_720P.mp4";

        public static FreeAppPopup Instance = null;

        /// <summary>
        /// Relies on Instance being set in Awake before it is called.
        /// </summary>
        public static void Show()
        {
            bool hasntClickedFreeMovie = !PlayerPrefs.HasKey(FreeMovieClickedCounter);

            if (!hasntClickedFreeMovie && Instance.Store.IsPurchased)
            {
                Control.HitMask = -1;
                Instance.PlayTrailer();

                return;
            }

            if (hasntClickedFreeMovie || PlayerPrefs.GetInt(FreeMovieClickedCounter) >= 5)
            {
                PlayerPrefs.SetInt(FreeMovieClickedCounter, 1);
                Instance.ShowPopup();

                return;
            }
            PlayerPrefs.SetInt(FreeMovieClickedCounter, PlayerPrefs.GetInt(FreeMovieClickedCounter) + 1);
            Instance.PlayTrailer();
            Control.HitMask = -1;
        }

        public void PlayTrailer()
        {
            if (Application.isEditor)
            {
                //  On os x editor developement you cant play the movie because the
                //  full screen window blocks the main window which blocks the debug console
                //  which makes the game hang. This opens up the movie in the browser/external if its os x
                Application.OpenURL(ServerUrl + TrailerUrl);
                Debug.Log(ServerUrl + TrailerUrl);
            }
            else
            {
                Handheld.PlayFullScreenMovie(ServerUrl + TrailerUrl, Color.black, FullScreenMovieControlMode.Full,
                                             FullScreenMovieScalingMode.AspectFit);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            
            SetActive(false);
        }

        /// <summary>
        /// Turns the object off once the animator stops, but only while the component is enabled,
        /// and ShowPopup disables it.
        /// </summary>
        private void Update()
        {
            if (!Animator.IsPlaying)
            {
                SetActive(false);
            }
        }

        public void ShowPopup()
        {
            enabled = false;
            Animator.Play(0, false, 0.01f);
            Fade.DisableWhenDone = false;
            Fade.In();
            SetActive(true);
        }

        public void Hide()
        {

            Fade.DisableWhenDone = true;
            Fade.Out();
            Animator.Play(0, true);
            Control.HitMask = -1;
        }

        /// <summary>
        /// Hides first; a sender named "Yes" opens TargetUrlAndroid, and any other sender plays the
        /// trailer.
        /// </summary>
        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            Hide();

            if (sender.Name == "Yes")
            {
                Application.OpenURL(TargetUrlAndroid);
            }
            else
            {
                PlayTrailer();
            }
        }

        /// <summary>
        /// Empty because the popup has no text input or scroll list to handle.
        /// </summary>
        public void OnSubmit(TextInput sender)
        {
        }

        public void OnSnap(ScrollList sender)
        {
        }
    }
}
