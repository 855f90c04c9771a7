/*
 * Opens the Level 4 mini-game popups by prefab name, each starting from a given transform. Only
 * the jigsaw popup reports back to the game view, by sending OnJigsawToothDone once it finishes.
 */
using UnityEngine;

namespace Level4 {
    public class GameUIController : BaseGameUIController {

        static System.Action pu;

        protected override void Awake() {
            base.Awake();
        }

        public void ShowKillMouthBugPopup(Transform startPos) {
            BasePopUp.Show<KillMouthBugPopupController>("KillMouthBugPopup", startPos);
        }

        public void ShowMakeToothpastePopup(Transform startPos) {
            BasePopUp.Show<MakeToothpastePopupController>("MakeToothpastePopup", startPos);
        }

        /// <summary>
        /// The handler is attached to the controller that Show returns, so completion reaches the
        /// game view only through this event.
        /// </summary>
        public void ShowJigsawToothPopup(Transform startPos) {
            JigsawSecondPopController jigsawSecondPopController=BasePopUp.Show<JigsawSecondPopController>("JigsawToothPopup", startPos);

            jigsawSecondPopController.OnFinished+=()=>{
                LevelPageManager.Instance.gameViewController.SendMessage("OnJigsawToothDone");
            };
        }
    }
}
