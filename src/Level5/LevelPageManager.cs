/*
 * Sets up and starts level 5. Awake publishes the singleton and takes the level's UI and view
 * controllers from the base-class references. Once loading is removed, the scene lock is shown
 * unless the level name is Level1. StartGame then preloads the view, plays the opening story and
 * shows the UI.
 */
using UnityEngine;
using Level5;

namespace Level5
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();

            // Assigned after base.Awake, so code run inside base.Awake cannot reach this manager
            // through Instance.
            Instance = this;

            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            var currentName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentName);
            // The namespace's last character is the level, so "Level5" gives 5; only a
            // single-digit level fits this parse.
            var currentLevel = int.Parse(currentName.Substring(currentName.Length - 1, 1));
            return currentLevel;
        }

        protected override void OnLoadingRemoved()
        {

            base.OnLoadingRemoved();

            var currentLevelName = "Level" + currentLevelIndex;
            if (currentLevelName == "Level1")
                StartGame();
            else
                ShowSceneLock(currentLevelName, () =>
                {
                    StartGame();
                });
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");

            gameViewController.gameObject.SetActive(true);

            // Attached before StartPreLoad so the handler is in place when preloading reports
            // back.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
                });
            };

            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }
    }
}
