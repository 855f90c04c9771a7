/*
 * Runs the level's play scene: an intro story, a door tap that opens the room, zooms of the
 * container and background, and a row of drag tools that each open a popup or a choice bar once
 * dropped on their target. A hover handler stores its tool, and sometimes a slot, in fields that
 * the matching done or confirmed method reads later, so those methods work only after their hover
 * handler has run. Every finished tool goes through SetToolDone, which then ends the game or
 * unlocks the next tool.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using Bone2D;

namespace Level3
{
    public class GameViewController : BaseGameViewController  
    {
        [Space(30)]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public Transform openDoorView;
        public SpriteTouch doorClick;

        private CollisionTriggerTool cushionTool;

        private CollisionTriggerTool wallPaperTool;
        private Slot wallPaperSlot;

        private CollisionTriggerTool fileCabinetTool;

        private CollisionTriggerTool flashPaperTool;
        /// <summary>
        /// Counts taps on the flash paper pieces; the step finishes when it reaches 4.
        /// </summary>
        private int flashPaperClickCount;

        private CollisionTriggerTool flashLightTool;
        private Slot flashLightSlot;

        /// <summary>
        /// Starts the intro story and, when it ends, moves on to the door tap. The OnStoryEnd
        /// handler is attached after StartStory returns, so it relies on the story not ending
        /// during that call.
        /// </summary>
        public void ShowStory(System.Action callBack){
            startStory.StartStory();
            startStory.OnStoryEnd += () => {
                ShowDoorClick(callBack);
            };
        }

        /// <summary>
        /// Points the hand tip at the door and waits for a tap, which turns the touch off, plays
        /// the door animation and then grows openDoorView. callback runs only after that 0.5s scale
        /// ends and is called without a null check, so it must be given.
        /// </summary>
        private void ShowDoorClick(System.Action callback){
            LevelPageManager.Instance.uiController.ShowHandClickTip(doorClick.transform.position);
            doorClick.onClick.AddListener(()=>{
                doorClick.enabled = false;

                AudioManager.Instance.PlaySoundEffect("button");
                LevelPageManager.Instance.uiController.HideHandClickTip();

                AudioManager.Instance.PlaySoundEffect("dooropen");
                mainArmature.PlayAnimation("2opendoor",()=>{
                    openDoorView.DOScale(Vector3.one,0.5f).OnComplete(()=>{
                        callback();
                    });
                });
            });
        }

        private void Start() {
        }

        protected override void PreLoadComplete ()
        {
            base.PreLoadComplete ();
        }
            
        /// <summary>
        /// Zooms onto the body: container to scale 1.5 and a fixed offset in 0.4s; the background
        /// is left as it is, unlike the other zooms.
        /// </summary>
        public void ZoomInBody()
        {
            var scale = 1.5f;
            var time = 0.4f;
            var comEase = Ease.OutQuart;

            container.DOScale(scale, time).SetEase(comEase);
            container.DOLocalMove(new Vector3(-0.31f,2.64f,0), time).SetEase(comEase);
        }

        /// <summary>
        /// Zooms onto the head over 2s. Container and background move with the same time and ease
        /// to different targets; callback hangs on the container move only, which ends with the
        /// background tweens.
        /// </summary>
        public void ZoomInHead(System.Action callback = null)
        {
            var time = 2f;
            var comEase = Ease.OutQuad;

            container.DOScale(1.3f,time).SetEase(comEase);
            container.DOLocalMove(new Vector3(0.2f,-0.5f,0),time).SetEase(comEase)
                     .OnComplete(()=>{
                         if(callback != null)
                         callback();
                     });

            bg.DOScale(1.2f,time).SetEase(comEase);
            bg.DOLocalMove(new Vector3(0.2f,0.5f,0),time).SetEase(comEase);
        }

        /// <summary>
        /// Puts container and background back to scale 1 at the local origin in 1.2s, undoing
        /// either zoom.
        /// </summary>
        public void ZoomOut(System.Action callback = null)
        {
            var time = 1.2f;
            var comEase = Ease.OutQuad;

            container.DOScale(1f,time).SetEase(comEase);
            container.DOLocalMove(new Vector3(0f,0,0),time).SetEase(comEase)
                     .OnComplete(()=>{
                         if(callback != null)
                         callback();
                     });

            bg.DOScale(1f,time).SetEase(comEase);
            bg.DOLocalMove(new Vector3(0f,0,0),time).SetEase(comEase);
        }

        private void ShowMainArmature(){
        }

        /// <summary>
        /// Cushion tool dropped on its target: hides the target's arrow, moves the tool in, then
        /// opens MakeCushionPopup anchored on the tool. The tool doubles in size over 0.5s and is
        /// sent back after the same 0.5s. The popup reports back through OnMakeCushionDone when it
        /// closes finished.
        /// </summary>
        public void OnTool1CushionHover(CollisionTriggerTool tool)
        {
            cushionTool = tool;

            Transform colliderTrans = tool.currentCollider.transform;
            colliderTrans.Find("Arrow").gameObject.SetActive(false);

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=>{
                LevelPageManager.Instance.uiController.ShowSecondPopup<MakeCushionPopupController>("MakeCushionPopup",tool.transform);
                tool.transform.DOScale(Vector3.one * 2, 0.5f);

                StartCoroutine(DelayCallBack(0.5f, () => {
                    tool.drager.BackPosition();
                }));
            });
        }

        /// <summary>
        /// Alpha is set to 0 before the cushion object is activated, so it appears invisible and
        /// fades to full over 0.5s instead of popping in; then the tool is marked done.
        /// </summary>
        private void OnMakeCushionDone(MakeCushionPopupController controller)
        {
            var cushion = cushionTool.currentCollider.transform.Find("cushion").GetComponent<SpriteRenderer>();
            cushion.color = new Color32(255, 255, 255, 0);
            cushion.gameObject.SetActive(true);
            cushion.DOFade(1, 0.5f);

            AudioManager.Instance.PlaySoundEffect("Vo/59");

            LevelPageManager.Instance.quanpingsmallParticle.transform.position = cushion.transform.position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            SetToolDone(cushionTool.gameObject);
        }

        /// <summary>
        /// Wallpaper tool dropped on its target: stores the tool and the Wallpaper_1 slot, then
        /// opens choice bar 0 instead of a popup. OnChangeWallPaper and OnWallPaperConfirmed both
        /// use what is stored here.
        /// </summary>
        public void OnTool2WallPaperHover(CollisionTriggerTool tool)
        {
            wallPaperTool = tool;
            wallPaperSlot = tool.currentCollider.transform.Find("wallpaper/slots/Wallpaper_1").GetComponent<Slot>();

            Transform colliderTrans = tool.currentCollider.transform;
            colliderTrans.Find("Arrow").gameObject.SetActive(false);

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=>{
                LevelPageManager.Instance.uiController.ShowSecondBar(0);

                AudioManager.Instance.PlaySoundEffect("Vo/61", 1f, 1f);

                tool.transform.DOScale(Vector3.one * 2, 0.5f);

                StartCoroutine(DelayCallBack(0.5f, () => {
                    tool.drager.BackPosition();
                }));
            });
        }

        /// <summary>
        /// Picks the slot's display by the chosen item's position among its siblings; for example
        /// the third child (index 2) selects display 2.
        /// </summary>
        public void OnChangeWallPaper(GameObject go)
        {
            var index = go.GetIndexInParent();
            wallPaperSlot.displayIndex = index;
        }

        public void OnWallPaperConfirmed()
        {
            LevelPageManager.Instance.quanpingsmallParticle.transform.position = wallPaperSlot.transform.position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            AudioManager.Instance.PlaySoundEffect("Vo/62");

            SetToolDone(wallPaperTool.gameObject);
        }

        public void OnTool3FileCabinetHover(CollisionTriggerTool tool)
        {
            fileCabinetTool = tool;

            Transform colliderTrans = tool.currentCollider.transform;
            colliderTrans.Find("Arrow").gameObject.SetActive(false);

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=>{
                LevelPageManager.Instance.uiController.ShowSecondPopup<JigsawSecondPopController>("JigsawFileCabinetPopup",tool.transform);
                tool.transform.DOScale(Vector3.one * 2, 0.5f);

                StartCoroutine(DelayCallBack(0.5f, () => {
                    tool.drager.BackPosition();
                }));
            });
        }

        /// <summary>
        /// Reveals the cabinet sprite by tweening its colour from clear to white over 0.5s, plays
        /// effects and a random voice line, then marks the tool done.
        /// </summary>
        private void OnJigsawFileCabinetDone(JigsawSecondPopController controller)
        {
            var fileCabinet = fileCabinetTool.currentCollider.transform.Find("filecabinet").GetComponent<SpriteRenderer>();
            fileCabinet.color = Color.clear;
            fileCabinet.gameObject.SetActive(true);
            fileCabinet.DOColor(Color.white, 0.5f);

            LevelPageManager.Instance.quanpingsmallParticle.transform.position = fileCabinet.transform.position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            GamePageManager.gamePageInstance.PlayRandomSoundImmediately();

            SetToolDone(fileCabinetTool.gameObject);
        }

        public void OnTool4FlashPaperHover(CollisionTriggerTool tool)
        {
            flashPaperTool = tool;

            Transform colliderTrans = tool.currentCollider.transform;
            colliderTrans.Find("Arrow").gameObject.SetActive(false);

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=>{
                LevelPageManager.Instance.uiController.ShowSecondPopup<MakeFlashPaperPopupController>("MakeFlashPaperPopup",tool.transform);
                tool.transform.DOScale(Vector3.one * 2, 0.5f);

                StartCoroutine(DelayCallBack(0.5f, () => {
                    tool.drager.BackPosition();
                }));
            });
        }

        /// <summary>
        /// Grows the armature under the target and makes each of its touch pieces tappable. Each
        /// tap flips that piece's slot to display 1 and destroys the piece, so it counts once. The
        /// tool is not marked done here: on the fourth tap it is hidden and the pencil box tool is
        /// shown with a hand tip, and the pencil box step completes it later.
        /// </summary>
        public void OnMakeFlashPaperDone(MakeFlashPaperPopupController controller)
        {
            var flashPaper = flashPaperTool.currentCollider.GetComponentInChildren<Armature>();
            flashPaper.transform.DOScale(Vector3.one,0.5f);

            AudioManager.Instance.PlaySoundEffect("Vo/65");

            var touches = flashPaper.GetComponentsInChildren<SpriteTouch>();
            foreach(var touch in touches){
                // The foreach variable is fresh per iteration in C#, so each listener acts on its
                // own touch.
                touch.onClick.AddListener(()=>{
                    var slot = touch.GetComponentInParent<Slot>();
                    slot.displayIndex = 1;

                    AudioManager.Instance.PlaySoundEffect("button");

                    // Runs only when the count hits exactly 4; with fewer than four pieces it
                    // never runs.
                    if(++flashPaperClickCount == 4){
                        LevelPageManager.Instance.quanpingsmallParticle.transform.position = flashPaper.transform.position;
                        LevelPageManager.Instance.quanpingsmallParticle.Play();
                        AudioManager.Instance.PlaySoundEffect("UI/shiny");

                        flashPaperTool.gameObject.SetActive(false);

                        var next = allToolsDic["PencilBoxTool"].gameObject;
                        next.SetActive(true);

                        LevelPageManager.Instance.uiController.ShowHandTip(next.transform.position, new Vector3(0f,0f,0f),3f);
                        next.GetComponent<CollisionTriggerTool>().dragHideTip = LevelPageManager.Instance.uiController.handTip.gameObject;
                    }

                    GameObject.Destroy(touch.gameObject);
                });
            }
        }

        /// <summary>
        /// Pencil box dropped on its target: fades the pencil box sprite in, hides the pencil box
        /// tool at once and plays the particle. When the fade ends the flash paper tool is shown
        /// again and it, not the pencil box, goes through SetToolDone, so flashPaperTool must
        /// already be set.
        /// </summary>
        public void OnTool4PencilBoxHover(CollisionTriggerTool tool)
        {
            var currentDisplay = tool.currentCollider.transform.Find("pencilbox").GetComponent<SpriteRenderer>();

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=>{                
                currentDisplay.DOFade(1, 0.5f).OnComplete(()=>{
                    flashPaperTool.gameObject.SetActive(true);
                    SetToolDone(flashPaperTool.gameObject);
                    
                    AudioManager.Instance.PlaySoundEffect("Vo/67");
                });

                tool.gameObject.SetActive(false);

                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentDisplay.transform);
            });
        }

        /// <summary>
        /// Light tool dropped on its target: stores the tool and the light1 slot, then opens choice
        /// bar 1; unlike the other tools it is sent back without being scaled up.
        /// </summary>
        public void OnTool5BlingLightHover(CollisionTriggerTool tool)
        {
            flashLightTool = tool;

            Transform colliderTrans = tool.currentCollider.transform;
            colliderTrans.Find("Arrow").gameObject.SetActive(false);

            flashLightSlot = colliderTrans.GetComponentInChildren<Armature>().transform.Find("slots/light1").GetComponent<Slot>();

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, ()=>{
                LevelPageManager.Instance.uiController.ShowSecondBar(1);

                AudioManager.Instance.PlaySoundEffect("Vo/69", 1f, 1f);

                StartCoroutine(DelayCallBack(0.5f, () => {
                    tool.drager.BackPosition();
                }));
            });
        }

        public void OnChangeFlashLight(GameObject go)
        {
            var index = go.GetIndexInParent();
            flashLightSlot.displayIndex = index;
        }

        public void OnFlashLightConfirmed()
        {
            LevelPageManager.Instance.quanpingsmallParticle.transform.position = flashLightSlot.transform.position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");

            SetToolDone(flashLightTool.gameObject);

            AudioManager.Instance.PlaySoundEffect("Vo/70");
        }

        /// <summary>
        /// Locks the tool at once by turning off dragging and the image's raycast, then after 0.2s
        /// sends it OnComplete, restores the raycast and counts completed check tools. All complete
        /// starts the finish; otherwise, with ordered use, the entry at index count is enabled. For
        /// example with 5 check tools and 3 complete, checkTools[3] is enabled, which assumes
        /// completed tools are the first entries.
        /// </summary>
        protected override void SetToolDone(GameObject t)
        {
            var drag = t.GetComponent<CollisionTriggerTool>();
            if(drag)
            {
                drag.SetDragEnable(false);
            }

            var image = t.GetComponent<UnityEngine.UI.Image>();
            if(image){
                image.raycastTarget = false;
            }

            StartCoroutine(DelayCallBack(0.2f, ()=>{
                // OnComplete is sent before counting, so any completion state it sets is included
                // in the count.
                t.SendMessage("OnComplete");

                if(image){
                    image.raycastTarget = true;
                }

                int count = 0;
                foreach(var itr in checkTools)
                {
                    if(itr.Complete)
                        count ++;
                 }

                if(checkTools.Count == count)
                {
                    OnAllToolsDone();
                }
                else if(useToolInOrder)
                {
                    UIToolCompleteCheck ch = checkTools[count];
                    ch.SetTouchEnable(true);
                }
            }));
        }

        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }

        IEnumerator StartFinishStory(){
            yield return new WaitForSeconds(0.7f);

            OnGameDone();
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    }
}
