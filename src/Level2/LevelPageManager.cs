/*
 * Manages this level's page. In Awake it becomes the static Instance that the view code reaches,
 * and it caches the typed UI and view controllers from the base references. After loading, the
 * level starts directly or behind a scene lock. Preload, the opening story and the UI then run in
 * turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Level2
{
	/// <summary>
	/// 页面管理类
	/// </summary>
	public class LevelPageManager : GamePageManager
	{
		public static LevelPageManager Instance;

		[Space]
		public GameUIController uiController;
		[NonSerialized]
		public GameViewController gameViewController;

		protected override void Awake ()
		{
			base.Awake ();
			Instance = this;

			uiController = baseGameUIController.GetComponent<GameUIController> ();
			gameViewController = baseGameViewController.GetComponent<GameViewController>();
		}

		protected override void Init ()
		{
			
		}

		protected override int GetLevelIndex ()
		{
			var currentLevelName = System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType.Namespace;
			Debug.Log ("currentLevelName: " + currentLevelName);
			// Parses only the last character of the namespace, so "Level2" gives 2; a two-digit
			// level would yield only its final digit.
			var index = int.Parse (currentLevelName.Substring (currentLevelName.Length - 1, 1));
			return index;
		}

		protected override void OnLoadingRemoved ()
		{
			base.OnLoadingRemoved ();

            var levelName = "Level" + currentLevelIndex;
            // Only Level1 skips the scene lock.
            if (levelName == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(levelName, () => {
                    StartGame();
                });
            }
           
		}

		public void StartGame ()
		{
			
			BlockLayer.Show ("BlockLayer2");
			gameViewController.gameObject.SetActive (true);
			// Subscribed before StartPreLoad so completion isn't missed; the block layer stays up
			// until preload ends, then the story plays and the UI follows.
			gameViewController.OnPreloaded += delegate {
				BlockLayer.Remove ();

				gameViewController.ShowStory (()=> {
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
