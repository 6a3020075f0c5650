/*
 * Drives a title screen and a player-select screen by sliding the main camera between three panel
 * transforms. Picking one or two players stores the mode on the Game component and moves to player
 * select. There, a tap on green or red decides player 1's colour. A second tap, made automatically
 * after 0.5 s in one-player mode, moves the camera to the board. Reaching the board enables Game
 * and disables this component. Awake also loads the music preference, or creates it on first run.
 */
using UnityEngine;
using PRIDALIN;

namespace LuckyUnLucky
{
    public class MainScreenAndPlayerSelect : MonoBehaviour
    {
        Camera mainCam;
        Transform mainCamTrans;

        public Transform playerSelect;
        public Transform Mainscreen;
        public Transform Board;

        /// <summary>
        /// Built in Awake from an ease-in-out curve over 0..1 and passed to every camera move.
        /// </summary>
        PRIDALINAnimationCurve ease;

        public Game game;

        /// <summary>
        /// Counts picks on the select screen: 0 before the first colour tap and 1 after it. The
        /// second tap does not raise it again.
        /// </summary>
        int selectCount;
        /// <summary>
        /// Stops the mode buttons from firing twice: each mode handler clears it before starting
        /// the move, and enableSetMode sets it back.
        /// </summary>
        bool setMode = true;

        public Material playerIndicatorMat;

        public Texture[] playerIndTex;

        public Material greenButton;
        public Material redButton;

        public Collider greenButtonCol;

        public Collider redButtonCol;

        /// <summary>
        /// True only while a one-player auto-tap is scheduled, so that the second tap knows a
        /// pending Invoke must be cancelled.
        /// </summary>
        bool invoking;

        void Awake()
        {
            setMode = true;

            // On first run the key is missing, so music defaults to 1 and that value is saved.
            // After that, the stored value is read back, but only when PlayerPrefsX.GetInt reports
            // success.
            if (PlayerPrefs.HasKey("music"))
            {
                int music;

                if (PlayerPrefsX.GetInt("music", out music))
                {
                    Sounds.X.musix = music;
                }
            }
            else
            {
                Sounds.X.musix = 1;
                PlayerPrefsX.SetInt("music", 1);
                PlayerPrefs.Save();
            }

            // The camera and its transform are cached once; every move below animates this
            // transform.
            mainCam = Camera.main;
            mainCamTrans = mainCam.transform;
            ease = new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1));
        }

        void Update()
        {
            ButtonXExtension.ProcessInput(this, mainCam);
        }

        void Action_OnePlayer_TouchDown()
        {
            if (!setMode)
                return;

            game.mode = Game.MODE.onePlayer;
            setMode = false;
            gotoPlayerSelect();
        }

        void Action_TwoPlayer_TouchDown()
        {
            if (!setMode)
                return;

            game.mode = Game.MODE.twoPlayer;
            setMode = false;

            gotoPlayerSelect();
        }

        void gotoPlayerSelect()
        {
            // The camera target is the panel's position moved 20 units back on z, so the panel
            // stays in view in front of the camera.
            Animation2D.DoAnimate(mainCamTrans, playerSelect.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.bezier,
            false, 0, ease, 0.6f, Vector3.one);

            resetPlayerSelect();

            // Runs 0.1 s after the 0.6 s camera move would end.
            Invoke("enableSetMode", 0.7f);
        }

        void resetPlayerSelect()
        {
            // Restores the select screen: first indicator texture, no pick, no pending auto-tap,
            // both buttons white and both colliders on again.
            playerIndicatorMat.mainTexture = playerIndTex[0];
            selectCount = 0;
            invoking = false;
            greenButton.color = Color.white;
            redButton.color = Color.white;
            greenButtonCol.enabled = true;
            redButtonCol.enabled = true;
            enableSetMode();
        }

        void Action_BackPS_TouchDown()
        {
            // Drops any pending auto-tap, board move or enableSetMode call, so none of them fires
            // after returning to the title.
            CancelInvoke();

            gotoMainScreen();
        }

        void enableSetMode()
        {
            setMode = true;
        }

        void Action_Green_TouchDown()
        {
            // This tints the Material object itself, so every renderer using it turns grey until
            // resetPlayerSelect sets it back to white. Turning off the collider keeps the same
            // colour from being picked twice.
            greenButton.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            greenButtonCol.enabled = false;

            // First pick: player 1 takes the tapped colour. In one-player mode the other colour is
            // tapped automatically 0.5 s later.
            if (selectCount == 0)
            {
                selectCount = 1;
                game.player1isGrreen = true;

                playerIndicatorMat.mainTexture = playerIndTex[1];

                if (game.mode == Game.MODE.onePlayer)
                {
                    Invoke("Action_Red_TouchDown", 0.5f);
                    invoking = true;
                }
            }
            else
            {
                // Second pick: player 1 gets the colour not tapped now, which is the one picked
                // first. For example, green first and then red leaves player1isGrreen true.
                game.player1isGrreen = false;

                // When the auto-tap is pending, or it is the auto-tap itself running, the board
                // opens at once. In two-player mode it opens after a 1 s pause.
                if (invoking)
                {
                    CancelInvoke();
                    gotoBoard();
                }
                else
                    Invoke("gotoBoard", 1f);
            }
        }

        void Action_Red_TouchDown()
        {
            redButton.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            redButtonCol.enabled = false;

            if (selectCount == 0)
            {
                selectCount = 1;
                game.player1isGrreen = false;
                playerIndicatorMat.mainTexture = playerIndTex[1];

                if (game.mode == Game.MODE.onePlayer)
                {
                    Invoke("Action_Green_TouchDown", 0.5f);
                    invoking = true;
                }
            }
            else
            {
                // Mirrors the green handler: red then green leaves player1isGrreen false.
                game.player1isGrreen = true;

                if (invoking)
                {
                    CancelInvoke();
                    gotoBoard();
                }
                else
                    Invoke("gotoBoard", 1f);
            }
        }

        void gotoMainScreen()
        {
            Animation2D.DoAnimate(mainCamTrans, Mainscreen.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.bezier,
                false, 0, ease, 0.6f, Vector3.one);
        }

        void gotoBoard()
        {
            Animation2D.DoAnimate(mainCamTrans, Board.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.bezier,
                false, 0, ease, 0.6f, Vector3.one);

            // Hands control to Game. With this component disabled its Update no longer runs, so no
            // more input is processed here.
            game.enabled = true;
            this.enabled = false;
        }
    }
}
