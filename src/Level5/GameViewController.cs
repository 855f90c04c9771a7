/*
 * Runs the level 5 play field: the opening story, zooms of the container and background, and one
 * handler per tool that fires when a dragged tool hovers its target. Most handlers pass the tool
 * to CommonToolLogicManager with a completion action that plays a particle at the origin and calls
 * SetToolDone. The claw and bandage handlers also store the tool and slot in fields so their later
 * change and confirm steps can reuse them. When every tool is done, a happy animation plays and
 * OnGameDone follows 0.7 seconds later.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using Bone2D;
using System;

namespace Level5
{
    public class GameViewController : BaseGameViewController
    {
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        /// <summary>
        /// Set by OnTool1ClawHover and read by OnChangeClaw and OnClawConfirmed, so the hover has
        /// to happen before either of those runs.
        /// </summary>
        private Slot clawSlot;
        private Armature clawArmature;
        private CollisionTriggerTool clawTool;
        /// <summary>
        /// Set by OnTool4BandageHover and read by the bandage change and confirm steps.
        /// </summary>
        private CollisionTriggerTool bandageTool;
        private Slot bandageSlot;

        private void Start()
        {

        }

        #region Common
        /// <summary>
        /// Runs callBack when the story's end event fires; the animation-callback handler is
        /// attached but does nothing.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack();
            };

            startStory.OnPlayAnimationCallBack += (armature, animName) =>
            {

            };
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0f), 0.4f).SetEase(Ease.OutQuart);
        }

        public void ZoomInHead(Action callback = null)
        {
            var moveDur = 2f;
            var ease = Ease.OutQuad;

            // Container and background tween in parallel over 2 seconds; only the container move
            // carries the callback, so it fires when that move ends.
            container.DOScale(1.3f, moveDur).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0f), moveDur).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });

            bg.DOScale(1.2f, moveDur).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0f), moveDur).SetEase(ease);
        }

        public void ZoomOut(Action callback = null)
        {
            var moveDur = 1.2f;
            var ease = Ease.OutQuad;

            // Returns container and background to scale 1 and the local origin over 1.2 seconds,
            // undoing either zoom.
            container.DOScale(1f, moveDur).SetEase(ease);
            container.DOLocalMove(Vector3.zero, moveDur).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });

            bg.DOScale(1f, moveDur).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, moveDur).SetEase(ease);
        }
        #endregion
        #region toolClaw
        public void OnTool1ClawHover(CollisionTriggerTool tool)
        {
            clawTool = tool;
            var target = tool.currentCollider.transform;
            // The armature to reveal is the first one found under the collider the tool is
            // hovering.
            clawArmature = target.GetComponentInChildren<Armature>();

            tool.transform.DOScale(Vector3.zero, 0.5f);
            // When the move step calls back (given 0.5 and Vector3.zero), the claw slot is looked
            // up and the armature grows to full size. The first choice bar and a voice line follow
            // after that.
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {

                clawSlot = clawArmature.transform.Find("slots/claw").GetComponent<Slot>();
                clawArmature.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                {
                    LevelPageManager.Instance.uiController.ShowSecondBar(0);
                    AudioManager.Instance.PlaySoundEffect("Vo/109", volume: 1, pitch: 1);
                });
            }, 0.5f, Vector3.zero);
        }

        private void OnChangeClaw(GameObject go)
        {
            // The chosen object's index among its siblings is used directly as the display index,
            // so the bar's child order has to match the slot's display list.
            var i = DisplayGameObjects.GetIndexInParent(go);
            clawSlot.displayIndex = i;
        }

        private void OnClawConfirmed()
        {
            AudioManager.Instance.PlaySoundEffect("spreader", volume: 1);

            // Lifts the claw armature one unit over 2 seconds; only after the lift ends do the
            // face animation change, the claw hide, the tool tween home and the tool count as
            // done.
            clawArmature.transform.DOLocalMoveY(1f, 2f).SetRelative().OnComplete(() =>
            {
                mainArmature.PlayAnimation("2openeyestandby", 0.2f);

                clawArmature.gameObject.SetActive(false);
                clawTool.drager.backEffect = UGUIDrag.DragBackEffect.TweenScale;
                clawTool.drager.BackPosition();

                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(new Vector3(0f, 0f, 0f));

                SetToolDone(clawTool.gameObject);
            });
        }
        #endregion
        #region toolPaper
        public void OnTool2PaperHover(CollisionTriggerTool tool)
        {
            // Erasing is handed to CommonToolLogicManager with 0.005 and true; the swap tool below
            // follows the same pattern through HandleDisplaySlot.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(new Vector3(0f, 0f, 0f));

                SetToolDone(tool.gameObject);
            }, 0.005f, true);
        }
        #endregion
        #region toolSwap
        public void OnTool3SwapHover(CollisionTriggerTool tool)
        {
            CommonToolLogicManager.Instance.HandleDisplaySlot(tool, () =>
            {
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(new Vector3(0f, 0f, 0f));

                SetToolDone(tool.gameObject);
            }, 0.005f, true);
        }
        #endregion
        #region toolBandage

        public void OnTool4BandageHover(CollisionTriggerTool tool)
        {
            bandageTool = tool;
            // Looked up once and cached, so repeated hovers reuse the same slot.
            if (bandageSlot == null)
            {
                bandageSlot = mainArmature.transform.Find("slots/Bandaid").GetComponent<Slot>();
            }

            AudioManager.Instance.PlaySoundEffect("band_aid", volume: 1);

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                // On arrival the tool scale-tweens home over 0.5 seconds, the bandage slot shows
                // display 0, and the second choice bar opens.
                tool.drager.BackPosition(UGUIDrag.DragBackEffect.TweenScale, 0.5f);
                bandageSlot.displayIndex = 0;
                LevelPageManager.Instance.uiController.ShowSecondBar(1);
            }, 0.2f, Vector3.zero);
        }

        private void OnChangeBandage(GameObject go)
        {
            var i = DisplayGameObjects.GetIndexInParent(go);
            bandageSlot.displayIndex = i;
        }

        private void OnBandageConfirmed()
        {

            var iodineSlot = mainArmature.transform.Find("slots/iodine").GetComponent<Slot>();
            var scar_1 = mainArmature.transform.Find("slots/scar_1").GetComponent<Slot>();

            // Clears the iodine slot's display (index -1) and makes the scar fully transparent
            // before the bandage press step.
            iodineSlot.displayIndex = -1;
            scar_1.color = Color.clear;

            // After 1 second the bandage collider is enabled and the player is prompted to press
            // it. The press disables the touch and fades the bandage slot's alpha to 0 over 1
            // second, and only then is the tool marked done.
            StartCoroutine(DelayCallBack(1f, () =>
            {
                SpriteTouch bandageTouch = bandageTool.currentCollider.GetComponent<SpriteTouch>();
                bandageTouch.GetComponent<Collider2D>().enabled = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(bandageTouch.transform.position);
                AudioManager.Instance.PlaySoundEffect("Vo/113", volume: 1);
                bandageTouch.onDown.AddListener(() =>
                {
                    LevelPageManager.Instance.uiController.HideHandClickTip();
                    AudioManager.Instance.PlaySoundEffect("band_aid", volume: 1);
                    bandageTouch.enabled = false;

                    DOTween.To(
                        () => bandageSlot.color,
                        (Color c) => bandageSlot.color = c,
                        new Color(1f, 1f, 1f, 0), 1f
                    ).OnComplete(() =>
                    {
                        LevelPageManager.Instance.PlayQuanpingsmallParticleAt(bandageSlot.transform);
                        SetToolDone(bandageTool.gameObject);
                    });
                });
            }));
        }
        #endregion
        #region toolFlushWater
        public void OnTool5FlushWaterHover(CollisionTriggerTool tool)
        {
            Transform target = tool.currentCollider.transform;
            // Targets whose name contains "Glass" use hook handling with 0.06, and any other
            // target is erased with 0.01. Both paths end in OnFlushWaterDone.
            if (target.name.Contains("Glass"))
            {
                CommonToolLogicManager.Instance.HandleHookTool(tool, () =>
                {
                    OnFlushWaterDone(tool);
                }, 0.06f);
            }
            else
            {
                CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
                {
                    OnFlushWaterDone(tool);
                }, 0.01f, true);
            }

        }

        private void OnFlushWaterDone(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(new Vector3(0f, 0f, 0f));
            SetToolDone(tool.gameObject);
        }
        #endregion

        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }

        private IEnumerator StartFinishStory()
        {
            mainArmature.PlayAnimation("4happy");
            yield return new WaitForSeconds(0.7f);
            OnGameDone();
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    }
}
