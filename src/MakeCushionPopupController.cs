/*
 * Popup mini-game for making the cushion. A pen tool raises a slot's alpha on each hover until it
 * is opaque, then the pen returns, hides, and the scissor grows in. The scissor darkens wire slots
 * on each hover; a slot that turns black is recorded, and the callback it registers fades all
 * recorded wires and the cushion2 slot to clear, then OnComplete marks the popup finished and
 * closes it after a second. On close the game view is told only if finished.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using Spine;
using System.Collections.Generic;
using Bone2D;

public class MakeCushionPopupController : BasePopUp {

    [Space(30)]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;

    [Space(30)]
    public Armature mainArmature;
    public RectTransform toolScissor;
    public RectTransform toolPen;

    /// <summary>
    /// Set only in OnComplete; OnClose reports to the game view only when it is true, so closing
    /// early reports nothing.
    /// </summary>
    private bool _isFinished;
    private Sequence m_HandTipQue;

    private List<Slot> wireSlots = new List<Slot>(); 

    private void Awake()
    {
    }

    /// <summary>
    /// Each hover adds 0.05 alpha to the slot above the collider, so about 20 calls take it from 0
    /// to 1, where it is clamped. The new colour is written on every call, including the last.
    /// </summary>
    public void OnToolPenHover(CollisionTriggerTool tool)
    {
        var step = 0.05f;

        var slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        var color = slot.color;
        color.a += step;

        if(color.a >= 1){
            color.a = 1;

            tool.RemoveCurrentCollider(()=>{
            tool.drager.BackPosition();
            tool.drager.OnTweenOverAction += obj =>{
                tool.StopSounds();

                tool.gameObject.SetActive(false);

                toolScissor.transform.localScale = Vector3.zero;
                toolScissor.gameObject.SetActive(true);
                toolScissor.transform.DOScale(Vector3.one, 0.5f);

                AudioManager.Instance.PlaySoundEffect("Vo/57");
            };},true);

            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        slot.color = color;
    }

    public void OnToolScissorHover(CollisionTriggerTool tool)
    {
        Transform colliderTrans = tool.currentCollider.transform;
        colliderTrans.Find("UIArrow").gameObject.SetActive(false);

        var toolArmature = tool.GetComponentInChildren<Armature>();
        var handle = colliderTrans.GetComponent<HandleTarget>();

        if(!handle)
        {
            handle = colliderTrans.gameObject.AddComponent<HandleTarget>();
        }

        // userBool marks the cut animation as playing, so repeated hovers do not restart it; it is
        // cleared when "2animation" ends and the tool goes back to standby.
        if(!handle.userBool)
        {
            handle.userBool = true;
            toolArmature.PlayAnimation("2animation",()=>{
                handle.userBool = false;
                toolArmature.PlayAnimation("1standby");
            });

            AudioManager.Instance.PlaySoundEffect("clip");
        }

        // Each hover darkens all three channels by 0.02, so a white slot needs about 50 calls;
        // only red is checked, then the colour is set to opaque black.
        var step = 0.02f;
        var slot = tool.currentCollider.transform.GetComponentInParent<Slot>();
        var color = slot.color;
        color.r -= step;
        color.g -= step;
        color.b -= step;

        if(color.r <= 0){
            color = Color.black;

            wireSlots.Add(slot);

            tool.RemoveCurrentCollider(()=>{
            tool.drager.BackPosition();

            foreach(var wireSlot in wireSlots){
                DOTween.To(()=> wireSlot.color, c => wireSlot.color = c, Color.clear, 1f);
            }

            var cushionSlot = mainArmature.transform.Find("slots/cushion2").GetComponent<Slot>();
            DOTween.To(()=> cushionSlot.color, c => cushionSlot.color = c, Color.clear, 1f).OnComplete(()=>{
                OnComplete();
            });

            tool.drager.OnTweenOverAction += obj =>{
                tool.StopSounds();
            };},true);

            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        slot.color = color;
    }

    /// <summary>
    /// Hand tip sequence: fade in 0.2s, move to endPos over during, fade out 0.2s, pause 0.2s,
    /// restart. A loopCount of -1 loops forever and never completes, so the hide on completion is
    /// added only for positive counts; HideHandTip stops the endless case.
    /// </summary>
    private void ShowHandTip(Vector3 startPos, Vector3 endPos , float during, int loopCount)
    {
        handUITip.gameObject.SetActive(true);
        handUITip.position = startPos;
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handUITip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(loopCount, LoopType.Restart);
        m_HandTipQue.Play();

        if(loopCount > 0)
        m_HandTipQue.OnComplete(() => {
            handUITip.gameObject.SetActive(false);
        });
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill(false);
        handUITip.gameObject.SetActive(false);
    }

    private void OnComplete(){
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        StartCoroutine(OnFinished());
    }

    IEnumerator OnFinished(){
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1);
        Close();
        BlockLayer.Remove();
    }

    protected override void OnUnlockContents()
    {
    }

    /// <summary>
    /// No yield here, so checkViewLoaded is set at the moment Unity calls Start, before the base
    /// routine runs.
    /// </summary>
    protected override IEnumerator Start()
    {
        checkViewLoaded = Level3.LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();

        ShowHandTip(toolPen.transform.position, Vector3.zero, 3f, -1);

        AudioManager.Instance.PlaySoundEffect("Vo/56");
    }

    /// <summary>
    /// SendMessage reaches the private OnMakeCushionDone on the game view, which reads the tool
    /// stored by its hover handler.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();

        if(_isFinished)
        Level3.LevelPageManager.Instance.gameViewController.SendMessage("OnMakeCushionDone",this);
    }
}
