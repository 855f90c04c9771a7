/*
 * A popup in which the player drags a pen tool over target colliders, and each newly touched
 * target's image fades to 0.1 alpha with a sound. When the tool's remove callback fires, the pen
 * returns, all recorded images are cleared and the armature plays "2flashpaper". Completion then
 * plays a particle and a sound, blocks input for one second and closes. If the drager's tween
 * starts while the tool still has target colliders, the touched colliders are handed back and
 * their marks are reset. On close, only a finished popup notifies the game view.
 */
using Level3;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine.UI;

public class MakeFlashPaperPopupController : BasePopUp {
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;

    public Armature mainArmature;
    public CollisionTriggerTool penTool;

    private bool _isFinished;

    void Awake() {
    }

    /// <summary>
    /// Colliders touched since the last reset, used both to clear images on completion and to
    /// restore colliders on a reset.
    /// </summary>
    private List<Collider2D> processedTarget = new List<Collider2D>();

    public void OnToolHover(CollisionTriggerTool tool) {
        Transform collTrans = tool.currentCollider.transform;
        HandleTarget handleTarget = collTrans.GetComponent<HandleTarget>();
        if(!handleTarget) {
            handleTarget = collTrans.gameObject.AddComponent<HandleTarget>();
        }
        // userBool marks a target as already faded, so its fade and "peel" sound run once until
        // OnStart's handler clears the mark.
        if(!handleTarget.userBool) {
            Image img = collTrans.GetComponentInChildren<Image>();
            img.DOFade(0.1f, 0.5f);
            handleTarget.userBool = true;

            AudioManager.Instance.PlaySoundEffect("peel", 1f, 0f);
        }

        processedTarget.Add(tool.currentCollider);
        tool.RemoveCurrentCollider(() => {
            tool.drager.BackPosition();
            // Running fades are killed before the colour is set to clear, so an unfinished fade
            // cannot overwrite it.
            foreach(var target in processedTarget) {
                target.GetComponentInChildren<Image>().DOKill();
                target.GetComponentInChildren<Image>().color = Color.clear;
            }
            mainArmature.PlayAnimation("2flashpaper", () => {
                OnComplete();
            }, 0f);
        }, false);
    }

    private Sequence m_HandTipQue;

    /// <summary>
    /// One loop is a 0.2s fade in, the move over `during`, a 0.2s fade out and a 0.2s pause: with
    /// during 3 and loopCount 5 this gives 3.6s per loop, or 18s, before the tip hides.
    /// </summary>
    private void ShowHandTip(Vector3 startPos, Vector3 endPos, float during, int loopCount) {
        handUITip.gameObject.SetActive(true);
        handUITip.position = startPos;
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handUITip.DOMove(endPos, during).SetEase(Ease.InOutQuad));
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(loopCount);
        m_HandTipQue.Play();
        // A count of zero or less gets no hide callback.
        if(loopCount > 0) {
            m_HandTipQue.OnComplete(() => {
                handUITip.gameObject.SetActive(false);
            });
        }
    }

    public void HideHandTip() {
        // Kill(false) does not complete the sequence, so its OnComplete hide never runs and the
        // tip is hidden here instead.
        m_HandTipQue.Kill(false);
        handUITip.gameObject.SetActive(false);
    }

    void OnComplete() {
        // Set before closing so that OnClose reports done only when this path has run.
        _isFinished = true;

        doneParticle.Play();

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f, 0f);

        StartCoroutine(OnFinished());

    }

    IEnumerator OnFinished() {
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(1f);

        Close();

        BlockLayer.Remove(0f);
    }

    protected override void OnUnlockContents() {

    }

    protected override IEnumerator Start() {
        checkViewLoaded = LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart() {
        base.OnStart();

        penTool.dragHideTip = handUITip.gameObject;

        penTool.drager.OnTweenStartAction += (arg1) => {
            //Removed processed mask
            if(penTool.targetColliderCount > 0) {
                foreach(var target in processedTarget) {
                    penTool.AddCollider(target, null);
                    target.GetComponentInChildren<Image>().DOKill();
                    target.GetComponentInChildren<Image>().DOFade(0, 0.1f);
                    target.GetComponent<HandleTarget>().userBool = false;
                }
                processedTarget.Clear();
            }
        };
    }

    protected override void OnShow() {
        base.OnShow();

        ShowHandTip(penTool.transform.position, new Vector3(0f, 0f), 3f, 5);  

        AudioManager.Instance.PlaySoundEffect("Vo/64", 1f, 0f);
    }


    protected override void OnClose() {
        base.OnClose();

        if(_isFinished) {
            LevelPageManager.Instance.gameViewController.SendMessage("OnMakeFlashPaperDone", this);
        }
    }
}
