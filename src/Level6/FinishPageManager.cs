/*
 * Drives the finish scene. Awake finds the "Canvas" and "GameView" objects by name for its
 * controllers, so the scene needs objects with exactly those names. After loading, the scene lock
 * is shown before StartFinish preloads the view and plays its story. When the view reports the
 * game done, SetLevelComplete saves the completion count, waits one second under a block layer,
 * and loads MapPage.
 */
using UnityEngine;
using System.Collections;
using Level6;

namespace Level6
{
    public class FinishPageManager : GamePageManager
    {
        public static FinishPageManager Instance;

        [Space]
        public FinishUIController uiController;
        public FinishGameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;

            uiController = GameObject.Find("Canvas").GetComponent<FinishUIController>();
            gameViewController = GameObject.Find("GameView").GetComponent<FinishGameViewController>();
        }

        protected override void Init()
        {

        }

        protected override int GetLevelIndex()
        {
            var currentName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentName);
            // Takes the level from the namespace's last character, so "Level6" gives 6.
            var currentLevel = int.Parse(currentName.Substring(currentName.Length - 1, 1));
            return currentLevel;
        }

        protected override void OnLoadingRemoved()
        {

            base.OnLoadingRemoved();

            var currentLevelName = "Level" + currentLevelIndex;
            // Unlike the level 5 page, no level name skips the lock here.
            ShowSceneLock(currentLevelName, () =>
            {
                StartFinish();
            });
        }

        public void StartFinish()
        {
            BlockLayer.Show("BlockLayer2");

            gameViewController.gameObject.SetActive(true);

            // Attached before StartPreLoad so the handler is ready when preloading reports back.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(2f));
                });
            };

            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {

        }

        protected override void OnUnlockLevels()
        {
        }

        public override void SetLevelComplete()
        {
            StartCoroutine(ShowLevelComplete());
        }

        private IEnumerator ShowLevelComplete()
        {
            // The block layer stays up through the 1 second wait and is removed just before
            // MapPage loads.
            BlockLayer.Show("BlockLayer2");

            UnlockManager.instance.SaveLvCompleteCount();

            yield return new WaitForSeconds(1f);
            BlockLayer.Remove();
            Loading.Create("MapPage", 0f);
        }
    }
}
