/*
 * Drives level 4's tool interactions and, once every tool is done, hands the main armature to the
 * finish story. Each tool handler runs its own tween or armature sequence: bag, broom, table,
 * juice leading into the plane minigame, and plane. Each ends in SetToolDone. That method waits
 * 0.2 s, messages the tool "OnComplete" and counts the completed entries in checkTools. It then
 * starts the finish story or, with useToolInOrder, enables the next check. The two decorate-done
 * handlers copy a popup's paint, sprites and stickers onto a scene item. The zoom methods tween
 * container and bg together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Bone2D;

namespace Level4
{ 
    public class GameViewController : BaseGameViewController
    {
        [Space(10)]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        /// <summary>
        /// Set when the bag tool reaches its target; later used to count item listeners and to
        /// slide the bag off screen.
        /// </summary>
        private Bone2D.Armature bagArmature;
        /// <summary>
        /// Incremented per placed bag item and compared with the bag's active listener count to
        /// detect the last placement.
        /// </summary>
        private int bagItemPlaceDoneCount = 0;
        public BaseDecorateItem tableBaseDecorateItem;
        public MakeLemonJuiceGame lemonJuiceGame;

        public MakePlaneGame makePlaneGame;
        public BaseDecorateItem planeBaseDecorateItem;


        #region basic method
        private void Awake()
        {
        }
        /// <summary>
        /// callBack is invoked without a null check, so it must be non-null.
        /// </summary>
        public void ShowStory(Action callBack){
            startStory.StartStory();
            startStory.OnStoryEnd += (() => { callBack.Invoke(); });


        }
        
        void Start()
        {
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }
        #endregion



        #region game animation            

        #region zoom in or out

        public void ZoomInBody(){
            // Only container moves here; bg is left where it is.
            container.DOScale(1.5f , 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f,2.64f,0f) ,0.4f).SetEase(Ease.OutQuart);
        }
        /// <summary>
        /// callback fires when the container move ends, after 2 s. bg scales less (1.2 against 1.3)
        /// and moves the other way vertically.
        /// </summary>
        public void ZoomInHead(Action callback = null){
            var time = 2.0f;
            var ease = Ease.OutQuad;

            container.DOScale(1.3f , time).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f,-0.5f,0f) ,time).SetEase(ease).OnComplete(()=>{
                if (callback != null) {
                    callback();
                }
            });
            bg.DOScale(1.2f , time).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f,0.5f,0.0f), time).SetEase(ease);
        }
        /// <summary>
        /// Returns container and bg to scale 1 at the origin, undoing either zoom-in.
        /// </summary>
        public void ZoomOut(Action callback = null){

            var time = 1.2f;
            var ease = Ease.OutQuad;

            container.DOScale(1.0f , time).SetEase(ease);
            container.DOLocalMove(Vector3.zero ,time).SetEase(ease).OnComplete(()=>{
                if (callback != null) {
                    callback();
                }
            });
            bg.DOScale(1.0f , time).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, time).SetEase(ease);
        }


        void ShowMainArmature(){
        }
        #endregion
        #endregion



        #region tool game
        #region tool 1 bag


        //bag
        public void OnTool1BagHover(CollisionTriggerTool tool){
            // The bag armature is found inside the tool, and every item listener, inactive ones
            // included, is routed to OnBagItemHoverTable.
            bagArmature = tool.GetComponentInChildren<Bone2D.Armature>();
            var listeners = bagArmature.GetComponentsInChildren<SpriteDragHoverListener>(true);
            foreach (var listener in listeners) {
                listener.callBack.OnHoverEnterEvent.AddListener(OnBagItemHoverTable);
            }

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                // Once the tool reaches the target, the armature is reparented into container so
                // it stays in the scene. The tool itself is hidden by zero scale and sent back.
                tool.tool_use_go = null;


                bagArmature.transform.SetParent(container);
                tool.transform.localScale = Vector3.zero;
                tool.drager.BackPosition();


                // Switched to the Default layer so it sorts with the scene sprites.
                bagArmature.sortingLayerName = "Default";
                bagArmature.PlayAnimation("2open", () => {
                    // The hand tip appears after "2open" finishes, offset up and left of the bag.
                    LevelPageManager.Instance.uiController.ShowHandTip(bagArmature.transform.position + new Vector3(-0.2f,1.5f,0f), new Vector3(0,0,0) , 3.0f);
                }, 0.1f);

            },0.5f,new Vector3(-1.5f,-1.5f,0f));
        }
        void OnBagItemHoverTable(GameObject item, GameObject target){
            LevelPageManager.Instance.uiController.HideHandTip();
            var listener = item.GetComponent<SpriteDragHoverListener>();
            // Drag is paused so the tween, not the pointer, controls the item.
            listener.dragger.PauseDragState();

            Vector3 pos = target.transform.position;
            // Keeps the item's own z so its depth is unchanged by the move.
            pos.z = item.transform.position.z;
            item.transform.DOScale(Vector3.one * 0.5f , 0.5f);
            item.transform.DOMove(pos, 0.5f).OnComplete(delegate() {

                AudioManager.Instance.PlaySoundEffect("place");
                // Clears the dragged item's slot color and switches the table slot to display
                // index 0.
                item.GetComponentInParent<Slot>().color = Color.clear;
                target.GetComponentInParent<Slot>().displayIndex = 0;
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform);
                bagItemPlaceDoneCount++;
                // Counts only active listeners. With 3 active items, the third placement makes 3
                // == 3 and finishes the bag tool.
                if(bagItemPlaceDoneCount == bagArmature.GetComponentsInChildren<SpriteDragHoverListener>().Length){
                    var bagTool = allToolsDic["BagTool"].GetComponent<CollisionTriggerTool>();
                    bagTool.drager.backEffect = UGUIDrag.DragBackEffect.TweenScale;
                    bagTool.drager.BackPosition();
                    // Slides the opened bag to x -7.68 with an InBack ease.
                    bagArmature.transform.DOMoveX(-7.68f , 0.7f).SetEase(Ease.InBack);
                    LevelPageManager.Instance.PlayRandomSoundImmediately();
                    SetToolDone(bagTool.gameObject);
                }
                // Runs for every placement, the final one included.
                listener.RemoveSpecifiedTarget(target , true);
            });

        }
        #endregion
        #region tool 2 limeade

        /// <summary>
        /// Each hover nudges the hovered target and its display sibling 0.2 local units right.
        /// HandleTarget is added on demand, and its userBool makes hovers during a push do nothing.
        /// </summary>
        public void OnTool2BroomHover(CollisionTriggerTool tool){
            Transform currentTarget = tool.currentCollider.transform;

            HandleTarget handle = currentTarget.GetComponent<HandleTarget>();
            if(handle == null){
                handle = currentTarget.gameObject.AddComponent<HandleTarget>();
            }
            if(handle.userBool == false){
                // The visual is taken as the first child of the target's parent.
                Transform display = currentTarget.parent.GetChild(0);
                display.DOScale(Vector3.one * 1.1f,0.1f).OnComplete(()=>{
                    display.DOScale(Vector3.one,0.1f);
                });
                currentTarget.DOLocalMoveX(0.2f, 0.2f).SetRelative();
                display.DOLocalMoveX(0.2f, 0.2f).SetRelative().OnComplete(()=>{
                    // The threshold uses world x while the pushes are local, so the number of
                    // hovers needed depends on the parent's transform.
                    if(display.position.x > 2f){
                        display.DOLocalMoveX(3f , 1f).SetEase(Ease.InBack).SetRelative().OnComplete(()=>{
                            // After the display flies 3 more units out, the collider is removed
                            // and the tool is disabled and sent back. It counts as done only when
                            // the drag-back tween ends.
                            tool.RemoveTargetCollider(currentTarget.GetComponent<Collider2D>(), ()=>{
                                tool.SetDragEnable(false);
                                tool.drager.BackPosition();
                                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) {
                                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(new Vector3(0 , 1.0f ,0));
                                    LevelPageManager.Instance.PlayRandomSoundImmediately();
                                    SetToolDone(tool.gameObject);
                                };

                            },true);
                        });
                    }else{
                        // The flag is reset only when the threshold is not reached, so a target
                        // that passed it ignores later hovers.
                        handle.userBool = false;                               
                    }
                });
                // Set as soon as the tweens are scheduled, so it stays true through the 0.2 s
                // push.
                handle.userBool = true;
            }
        }
        #endregion
        #region tool 3 table
        public void OnTool3TableHover(CollisionTriggerTool tool){


 
            
        }
        public void OnTool3TableClick(CollisionTriggerTool tool){
   
            // Opens the table decoration popup anchored on the tool.
            LevelPageManager.Instance.uiController.ShowSecondPopup<BaseDecoratePopupController>("DecorateTablePopup", tool.transform);
            AudioManager.Instance.PlaySoundEffect("Vo/77",1,0.5f);
            AudioManager.Instance.PlaySoundEffect("Vo/78",1,1.5f);
        }
        /// <summary>
        /// Copies the finished decoration from the popup onto tableBaseDecorateItem: paint texture,
        /// pattern and base sprites, and pattern slot index. It then replaces the stickers and
        /// marks TableTool done.
        /// </summary>
        void OnDecorateTableDone(BaseDecoratePopupController controller){
            BaseDecorateItem baseItem = tableBaseDecorateItem;
            AudioManager.Instance.PlaySoundEffect("place");
            baseItem.gameObject.SetActive(true);
            RenderTexturePainter painter = baseItem.GetComponentInChildren<RenderTexturePainter>();
            Transform stickerContainer = baseItem.transform.Find("StickerContainer");
            // The painter is initialized before its canvasMat is written.
            if(!painter.isInited){
                painter.Init();
            }
            painter.canvasMat.mainTexture = controller.baseDecorateItem.mainPaint.canvasMat.mainTexture;
            baseItem.transform.Find("Pattern").GetComponent<SpriteRenderer>().sprite = controller.baseDecorateItem.pattern.sprite;
            baseItem.transform.Find("BaseDisplay").GetComponent<SpriteRenderer>().sprite = controller.baseDecorateItem.baseDisplay.sprite;
            baseItem.patternSlot.displayIndex = controller.baseDecorateItem.patternSlot.displayIndex;

            // Children are gathered first and destroyed afterwards, because immediate destruction
            // inside an index loop would shift the remaining children.
            List<GameObject> childs = new List<GameObject>();
            for (int i = 0; i < stickerContainer.childCount; i++)
            {
                childs.Add(stickerContainer.GetChild(i).gameObject);
            }
            for (int i = 0; i < childs.Count; i++)
            {
                DestroyImmediate(childs[i]);
            }
            Transform stickerForReward = controller.baseDecorateItem.stickerContainer;
            // This changes the popup's own stickers before the copy. Default layer at order 0
            // without collider or drag, so the instantiated copy is static.
            foreach (var item in stickerForReward.GetComponentsInChildren<SpriteRenderer>(true))
            {

                item.sortingLayerName = "Default";
                item.sortingOrder = 0;

                DestroyImmediate(item.GetComponent<Collider2D>());
                DestroyImmediate(item.GetComponent<SpriteDrag>());
            }
            Transform stickerCopy = Instantiate(stickerForReward);

            // Setting parent keeps world position, so scale and local position are reset
            // afterwards to fit the container.
            stickerCopy.parent = stickerContainer;
            stickerCopy.localScale = Vector3.one;
            stickerCopy.localPosition = Vector3.zero;


            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(transform);

            var decorateTablesTool = allToolsDic["TableTool"].GetComponent<CollisionTriggerTool>();
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            SetToolDone(decorateTablesTool.gameObject);


        }
        #endregion
        #region tool 4 juice machine

        public void OnTool4JuiceHover(CollisionTriggerTool tool){
            // After the move the tool is hidden through "2drink" and "3flyin". It then reappears,
            // scales back to its start and opens the plane minigame.
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                tool.gameObject.SetActive(false);
                AudioManager.Instance.PlaySoundEffect("drink",1 , 1.5f);
                mainArmature.PlayAnimation("2drink" , () => {

                    AudioManager.Instance.PlaySoundEffect("paper_plane",1,0);
                    AudioManager.Instance.PlaySoundEffect("magic",1,0);
                    mainArmature.PlayAnimation("3flyin",()=>{

                        AudioManager.Instance.PlaySoundEffect("Vo/84");
                        tool.gameObject.SetActive(true);
                        tool.drager.BackPosition(UGUIDrag.DragBackEffect.TweenScale , 0.5f);

                        ShowMakePlaneGame();
                    },0.1f);
                } , 0.0f);

            });
        }
        /// <summary>
        /// The tool's touch and click are disabled while the lemon game runs. The game fades from
        /// transparent to white over 1 s while scaling from 1.2 to 1 over 0.7 s, and it starts only
        /// after the fade.
        /// </summary>
        public void OnTool4JuiceClick(CollisionTriggerTool tool){
            UIToolCompleteCheck checkTool = tool.GetComponent<UIToolCompleteCheck>();
            checkTool.touchEnable = false;
            checkTool.clickTool = false;
            AudioManager.Instance.PlaySoundEffect("Vo/79");
            lemonJuiceGame.transform.localScale = Vector3.one * 1.2f;
            lemonJuiceGame.mainArmature.color = new Color(1,1,1,0);
            lemonJuiceGame.gameObject.SetActive(true);
            DOTween.To(()=>lemonJuiceGame.mainArmature.color , c=> lemonJuiceGame.mainArmature.color = c , Color.white,1.0f).OnComplete(delegate {
                lemonJuiceGame.StartGame();
            });
            lemonJuiceGame.transform.DOScale(Vector3.one , 0.7f);
            // When the lemon game ends, touch returns and a hand tip points from the tool to its
            // first collider. The game object is then destroyed.
            lemonJuiceGame.OnGameDone += delegate(MakeLemonJuiceGame obj) {
                checkTool.touchEnable = true;
                LevelPageManager.Instance.PlayRandomSoundImmediately();
                LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.colliders[0].transform.position , 3.0f);
                Destroy(lemonJuiceGame.gameObject);


            };
            // Any drag of the juice tool hides the hand tip.
            tool.drager.OnDragAction += delegate(UGUIDrag arg1, PointerEventData arg2) {
                LevelPageManager.Instance.uiController.HideHandTip();
            };
        }
        #endregion
        #region tool 5 plane

        public void OnTool5PlaneHover(CollisionTriggerTool tool){
            Transform board = tool.currentCollider.transform;
            // Hides the Arrow child of the board being hovered.
            board.Find("Arrow").gameObject.SetActive(false);
        }

        void ShowMakePlaneGame(){
            AudioManager.Instance.PlaySoundEffect("Vo/85",1,1.5f);

            // The tap target is the plane sprite inside the main armature's Jplane slot.
            SpriteTouch planeTouch = mainArmature.transform.Find("slots/Jplane").GetComponentInChildren<SpriteTouch>();
            LevelPageManager.Instance.uiController.ShowHandClickTip(planeTouch.transform.position);
            planeTouch.onDown.AddListener(delegate {
                AudioManager.Instance.PlaySoundEffect("paper_open");
                LevelPageManager.Instance.uiController.HideHandClickTip();
                // Disabled on the first press, so the minigame opens only once.
                planeTouch.enabled = false;


                makePlaneGame.transform.localScale = Vector3.one * 1.2f;
                makePlaneGame.mainArmature.color = new Color(1,1,1,0);
                makePlaneGame.gameObject.SetActive(true);
                DOTween.To(()=>makePlaneGame.mainArmature.color , c=> makePlaneGame.mainArmature.color = c , Color.white,1.0f).OnComplete(delegate {
                    makePlaneGame.StartGame();
                });
                makePlaneGame.transform.DOScale(Vector3.one , 0.7f);
                // The juice tool is marked done only here, after the plane is touched in the
                // minigame, not when the drink animation ends.
                makePlaneGame.OnPlaneTouchDone += delegate {
                    SetToolDone(allToolsDic["JuiceTool"].gameObject);
                    LevelPageManager.Instance.uiController.ShowHandClickTip(allToolsDic["PlaneTool"].transform.position);
                    AudioManager.Instance.PlaySoundEffect("88");
                };
                mainArmature.PlayAnimation("1standby");
            });
        }

        public void OnTool5PlaneClick(CollisionTriggerTool tool){
            LevelPageManager.Instance.uiController.ShowSecondPopup<BaseDecoratePopupController>("DecoratePlanePopup", tool.transform);
            LevelPageManager.Instance.uiController.HideHandClickTip();
            // Switches the minigame armature to "2standby" while the decoration popup is open.
            makePlaneGame.mainArmature.PlayAnimation("2standby");
        }
        /// <summary>
        /// Same copy as the table handler plus the color slot index. It then starts plane making,
        /// subscribes to its completion and locks the plane tool's drag.
        /// </summary>
        void OnDecoratePlaneDone(BaseDecoratePopupController controller){
            BaseDecorateItem baseItem = planeBaseDecorateItem;
            baseItem.gameObject.SetActive(true);
            RenderTexturePainter painter = baseItem.GetComponentInChildren<RenderTexturePainter>();
            Transform stickerContainer = baseItem.transform.Find("StickerContainer");
            if(!painter.isInited){
                painter.Init();
            }
            painter.canvasMat.mainTexture = controller.baseDecorateItem.mainPaint.canvasMat.mainTexture;
            baseItem.transform.Find("Pattern").GetComponent<SpriteRenderer>().sprite = controller.baseDecorateItem.pattern.sprite;
            baseItem.transform.Find("BaseDisplay").GetComponent<SpriteRenderer>().sprite = controller.baseDecorateItem.baseDisplay.sprite;
            baseItem.patternSlot.displayIndex = controller.baseDecorateItem.patternSlot.displayIndex;
            baseItem.colorSlot.displayIndex = controller.baseDecorateItem.colorSlot.displayIndex;
            List<GameObject> childs = new List<GameObject>();
            for (int i = 0; i < stickerContainer.childCount; i++)
            {
                childs.Add(stickerContainer.GetChild(i).gameObject);
            }
            for (int i = 0; i < childs.Count; i++)
            {
                DestroyImmediate(childs[i]);
            }
            Transform stickerForReward = controller.baseDecorateItem.stickerContainer;
            foreach (var item in stickerForReward.GetComponentsInChildren<SpriteRenderer>(true))
            {
                
                item.sortingLayerName = "Default";
                item.sortingOrder = 0;
                

                DestroyImmediate(item.GetComponent<Collider2D>());
                DestroyImmediate(item.GetComponent<SpriteDrag>());
            }
            Transform stickerCopy = Instantiate(stickerForReward);
            
            stickerCopy.parent = stickerContainer;
            stickerCopy.localScale = Vector3.one;
            stickerCopy.localPosition = Vector3.zero;


           
            AudioManager.Instance.PlaySoundEffect("Vo/89",1,1f);
            makePlaneGame.StartMakePlane();
            makePlaneGame.OnGameDone += MakePlaneGame_OnGameDone;

            allToolsDic["PlaneTool"].GetComponent<CollisionTriggerTool>().SetDragEnable(false);
            LevelPageManager.Instance.PlayRandomSoundImmediately();

        }

        void MakePlaneGame_OnGameDone(){
            // Both plane slots switch to display index 2, and the decorated scene item is hidden
            // before "11takeplane" plays.
            makePlaneGame.mainArmature.transform.Find("slots/Jplane_1").GetComponent<Slot>().displayIndex = 2;
            makePlaneGame.mainArmature.transform.Find("slots/Jplane_2").GetComponent<Slot>().displayIndex = 2;
            planeBaseDecorateItem.gameObject.SetActive(false);
            makePlaneGame.mainArmature.PlayAnimation("11takeplane",()=>{
                LevelPageManager.Instance.PlayRandomSoundImmediately();
                // The plane tool is done only after the animation ends, and the minigame object is
                // destroyed then.
                SetToolDone(allToolsDic["PlaneTool"].gameObject);
                Destroy(makePlaneGame.gameObject);
            });
        }
        #endregion
        #endregion

        protected override void SetToolDone (GameObject t)
        {
            // Drag and raycasts are turned off at once, so the tool cannot be reused during the
            // 0.2 s delay.
            CollisionTriggerTool tool = t.GetComponent<CollisionTriggerTool>();
            if(tool){
                tool.SetDragEnable(false);
            }
            Image img = t.GetComponent<Image>();
            if(img){
                img.raycastTarget = false;
            }
            StartCoroutine(DelayCallBack(0.2f , ()=>{
                t.SendMessage("OnComplete");
                if(img){
                    // Raycasts come back after OnComplete, so the finished tool can still receive
                    // UI events.
                    img.raycastTarget = true;
                }
                int count = 0;
                foreach (UIToolCompleteCheck check in checkTools)
                {
                    if(check.Complete){
                        count++;
                    }
                }
                // With 5 checks and 3 complete, count is 3 and checkTools[3] is enabled. This
                // needs tools to finish in list order.
                if(checkTools.Count == count){
                    OnAllToolsDone();
                }else{ 
                    if(useToolInOrder){
                        UIToolCompleteCheck nextCheck =  checkTools[count];
                        nextCheck.SetTouchEnable(true);
                    }
                }
            }));

        }

        protected override void OnAllToolsDone (){
            StartCoroutine(StartFinishStory());
        }



        IEnumerator StartFinishStory(){
            LevelPageManager.Instance.uiController.HideFirstBar();
            // The main armature moves under the finish story and joins its armature list, so the
            // story animates it.
            mainArmature.transform.SetParent(finishStory.transform);
            finishStory._armatures.Add(mainArmature);

            finishStory.transform.localScale = Vector3.one;
            finishStory.enabled = true;

            // The 0.7 s wait gives the hidden bar and the reparented armature time to settle
            // before the story starts.
            yield return new WaitForSeconds(0.7f);

            finishStory.StartStory();
            // When the story ends, the base OnGameDone runs.
            finishStory.OnStoryEnd += OnGameDone;

            
        }

        protected override void OnGameDone ()
        {
            base.OnGameDone ();
        }

    }
}
