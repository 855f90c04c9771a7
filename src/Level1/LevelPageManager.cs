/*
 * Level 1 page controller. It sets a static Instance, gets typed UI and view controllers from the
 * base ones, and reads its level number from its namespace. After loading, it starts level 1
 * directly and other levels behind a scene lock, preloading the view before the story and UI run.
 */
using UnityEngine;

namespace Level1
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;

        public GameViewController gameViewController;
    
        protected override void Awake() {
            base.Awake ();

			Instance = this;

            uiController = baseGameUIController.GetComponent<GameUIController> ();
            gameViewController = baseGameViewController.GetComponent<GameViewController> ();
        }

        protected override void Init(){
		}

        protected override int GetLevelIndex()
        {
            // Namespace Level1 yields 1; only the last character is parsed, so this handles
            // single-digit level numbers only.
            string nameSpace = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + nameSpace);

            int index = int.Parse(nameSpace.Substring(nameSpace.Length - 1, 1));
            return index;
        }

        protected override void OnLoadingRemoved (){
            base.OnLoadingRemoved ();

			string sceneLockKey = "Level" + currentLevelIndex;

			if(sceneLockKey == "Level1"){
				StartGame();
			}else {
				ShowSceneLock(sceneLockKey, () => StartGame());
			}
		}

        public void StartGame (){
			BlockLayer.Show ("BlockLayer2");
			gameViewController.gameObject.SetActive (true);

			// Subscribed before StartPreLoad so the event is not missed; each StartGame call adds
			// another handler.
			gameViewController.OnPreloaded += () => {

				BlockLayer.Remove();

				gameViewController.ShowStory(() => {
					uiController.StartCoroutine( uiController.ShowUI() );
				});
			};

			gameViewController.StartPreLoad ();
		}

		protected override void OnUnlockContents (){
			uiController.UnlockToolsAndDecoras(); 
		}

		protected override void OnUnlockLevels(){
			uiController.UnlockLevels (); 
		}
    }
}
