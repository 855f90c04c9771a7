/*
 * Level entry manager: publishes itself through the static Instance, takes the typed UI and view
 * controllers from the base class's references, reads the level number from its namespace, and
 * after loading starts play by blocking input, preloading the view, then running the story and the
 * UI.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Reflection;

namespace Level3
{
    public class LevelPageManager : GamePageManager {
        public static LevelPageManager Instance;

        [Space(30)]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake () {
            base.Awake ();

            Instance = this;

            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init ()
        {
            
        }

        /// <summary>
        /// Uses only the last character of the namespace: "Level3" gives 3, but a two-digit name
        /// such as "Level12" would give 2.
        /// </summary>
        protected override int GetLevelIndex(){
            var currentLevelName = MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);

            var currentLevelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
            return currentLevelIndex;
        }

        protected override void OnLoadingRemoved ()
        {
            base.OnLoadingRemoved ();

            var levelName = "Level" + currentLevelIndex;
            if (levelName == "Level1") {
                StartGame ();
            } else {
                ShowSceneLock (levelName, () => {
                    StartGame ();
                });
            }
        }

        /// <summary>
        /// OnPreloaded is subscribed before StartPreLoad so the completion is not missed; each call
        /// adds another handler. Input stays blocked until preload ends, then the story runs and
        /// the UI appears.
        /// </summary>
        public void StartGame ()
        {
            BlockLayer.Show ("BlockLayer2");

            gameViewController.gameObject.SetActive (true);
            gameViewController.OnPreloaded += () => {
                BlockLayer.Remove ();

                gameViewController.ShowStory (() => {
                    uiController.StartCoroutine (uiController.ShowUI (0.5f));
                });
            };

            gameViewController.StartPreLoad ();
        }

        protected override void OnUnlockContents ()
        {
            uiController.UnlockToolsAndDecoras ();
        }

        protected override void OnUnlockLevels ()
        {
            uiController.UnlockLevels ();
        }
    }
}
