/*
 * Runs three popup mini-game steps on top of BasePopUp. In the hair-mask popup, each tool's hover
 * event is routed by SendMessage to a handler named after the tool's GameObject. Each handler
 * blocks input, tweens the tool onto its target, plays the pour, then returns the tool and slides
 * in the next one: honey, nut oil, milk, banana, stir. Stirring drives mainArmature's animator
 * speed, and finishing closes the popup and tells the level's game view controller. The tie-hair
 * popup counts taps on two hair slots, and the wallpaper popup hides arrow hints and reports on
 * close once it is finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;
using Bone2D;
using UObject = UnityEngine.Object;

public class MakeHairMaskPopupController : BasePopUp
{
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;
    public Armature mainArmature;
    public Armature honeyBase;
    public Transform bananaBoard;
    public CollisionTriggerTool honeyTool;
    public CollisionTriggerTool nutOilTool;
    public CollisionTriggerTool milkTool;
    public CollisionTriggerTool stirTool;
    public CollisionTriggerTool bananaTool;

    /// <summary>
    /// Set only by OnComplete; OnClose sends the done message to the game view controller only when
    /// this is true.
    /// </summary>
    bool _isFinished = false;
    /// <summary>
    /// False until the first stir hover; only that first hover starts the 2stir animation, and
    /// later hovers just resume its speed.
    /// </summary>
    bool isOnStir = false;
    /// <summary>
    /// Holds the hint sequence so HideHandTip can kill it later.
    /// </summary>
    Sequence m_HandTipQue;

    void Awake()
    {
        ///初始化工具的放大缩小倍数，方便动画
        nutOilTool.transform.localScale = Vector3.zero;
        milkTool.transform.localScale = Vector3.zero;
        stirTool.transform.localScale = Vector3.zero;
        // The banana tool's parent is scaled rather than the tool itself, because its parent is
        // what ShowTransform later brings in.
        bananaTool.transform.parent.localScale = Vector3.zero;

        ///对悬停事件添加监听
        CollisionTriggerTool[] tools = new CollisionTriggerTool[] { honeyTool, nutOilTool, milkTool, stirTool, bananaTool };
        foreach (CollisionTriggerTool tool in tools)
        {
            // The handler name comes from the GameObject name, so a tool named HoneyTool calls
            // OnHoneyToolHoverTarget. Renaming a tool in the scene breaks the link, and Unity's
            // default SendMessage logs an error when no receiver exists.
            string functionName = "On" + tool.name + "HoverTarget";
            // The foreach variable is scoped to each iteration, so every listener captures its own
            // tool and functionName.
            tool.onHoverCollisionsEvt.AddListener(() => { gameObject.SendMessage(functionName, tool); });
        }
    }

    //SendMessage
    void OnHoneyToolHoverTarget(CollisionTriggerTool tool)
    {
        Transform current = tool.currentCollider.transform;
        Transform txtTrans = current.Find("UIArrow");
        if (txtTrans)
            txtTrans.gameObject.SetActive(false);

        tool.SetDragEnable(false);
        Armature toolArmature = tool.GetComponentInChildren<Armature>();
        // This is a relative offset, applied with SetRelative, that moves the drag trigger point
        // onto the target plus a fixed tweak. For example, a target at (1,0) and a trigger at
        // (0.5,-1) give (0.5,1), and adding (0.2,1.2) moves the tool by (0.7,2.2).
        Vector3 endPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        endPos += new Vector3(0.2f, 1.2f, 0f);

        // Blocks input during the move and the 2.4 s pour. BlockLayer.Remove runs once the tool
        // has been sent back, without waiting for the return to finish.
        BlockLayer.Show("BlockLayer2");
        Slot slot = current.GetComponentInParent<Slot>();
        // The first child of the collider's parent is the target's filled display. It is shrunk to
        // zero and selected through displayIndex 0, then grown to 0.01 over the same 2.4 s as the
        // pour animation.
        Transform currentTargetDisplay = current.parent.GetChild(0);
        currentTargetDisplay.localScale = Vector3.zero;
        slot.displayIndex = 0;
        tool.transform.DOMove(endPos, 0.5f).SetRelative(true).OnComplete(
            delegate
            {
                // The looped drop sound keeps playing until it is stopped by path after the delay.
                AudioManager.Instance.PlayMusic("drop", 1, true, false);
                currentTargetDisplay.DOScale(Vector3.one * 0.01f, 2.4f);
                toolArmature.PlayAnimation("3use");
                StartCoroutine(DelayCallFunc(2.4f, () =>
                {
                    AudioManager.Instance.StopMusicByPath("drop");
                    toolArmature.PlayAnimation("2standby");
                    tool.drager.BackPosition();
                    // The follow-up is subscribed inside RemoveCurrentCollider's callback. When
                    // the drager next reports its tween over, the honey tool and its base slide
                    // out and the nut oil tool slides in.
                    tool.RemoveCurrentCollider(() =>
                        {
                            tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                            {
                                HideTransform(tool.transform);
                                HideTransform(honeyBase.transform);
                                ShowTransform(nutOilTool.transform);
                            };
                        });
                    BlockLayer.Remove();
                }));
            });
    }

    /// <summary>
    /// Same flow as the honey step, with offset (-0.5,1.8) and the 2use and 1standby animations. It
    /// hands over to the milk tool.
    /// </summary>
    void OnNutOilToolHoverTarget(CollisionTriggerTool tool)
    {
        Transform current = tool.currentCollider.transform;
        Transform txtTrans = current.Find("UIArrow");
        if (txtTrans)
            txtTrans.gameObject.SetActive(false);

        tool.SetDragEnable(false);
        Armature toolArmature = tool.GetComponentInChildren<Armature>();
        Vector3 endPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        endPos += new Vector3(-0.5f, 1.8f, 0f);
        BlockLayer.Show("BlockLayer2");
        Slot slot = current.GetComponentInParent<Slot>();
        Transform currentTargetDisplay = current.parent.GetChild(0);
        currentTargetDisplay.localScale = Vector3.zero;
        slot.displayIndex = 0;
        tool.transform.DOMove(endPos, 0.5f).SetRelative(true).OnComplete(
            delegate {
                currentTargetDisplay.DOScale(Vector3.one * 0.01f, 2.4f);
                toolArmature.PlayAnimation("2use");
                AudioManager.Instance.PlayMusic("drop", 1f, true, false);

                StartCoroutine(DelayCallFunc(2.4f, () =>
                {
                    toolArmature.PlayAnimation("1standby");
                    AudioManager.Instance.StopMusicByPath("drop");
                    tool.drager.BackPosition();
                    tool.RemoveCurrentCollider(() =>
                    {
                        tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                        {
                            HideTransform(tool.transform);
                            ShowTransform(milkTool.transform);
                        };
                    });
                    BlockLayer.Remove();
                }));
            });
    }

    /// <summary>
    /// Same flow again, but the one-shot pour_liquid effect needs no stop. It hands over to the
    /// banana board, which is the banana tool's parent, and then plays a voice line.
    /// </summary>
    void OnMilkToolHoverTarget(CollisionTriggerTool tool)
    {
        Transform current = tool.currentCollider.transform;
        Transform txtTrans = current.Find("UIArrow");
        if (txtTrans)
            txtTrans.gameObject.SetActive(false);

        tool.SetDragEnable(false);
        Armature toolArmature = tool.GetComponentInChildren<Armature>();
        Vector3 endPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        endPos += new Vector3(0.3f, 2.2f, 0f);

        BlockLayer.Show("BlockLayer2");
        Slot slot = current.GetComponentInParent<Slot>();
        Transform currentTargetDisplay = current.parent.GetChild(0);
        currentTargetDisplay.localScale = Vector3.zero;
        slot.displayIndex = 0;

        tool.transform.DOMove(endPos, 0.5f).SetRelative(true).OnComplete(
           delegate {
               currentTargetDisplay.DOScale(Vector3.one * 0.01f, 2.4f);
               toolArmature.PlayAnimation("2use");
               AudioManager.Instance.PlaySoundEffect("pour_liquid");
               StartCoroutine(DelayCallFunc(2.4f, () =>
               {
                   toolArmature.PlayAnimation("1standby");
                   tool.drager.BackPosition();
                   tool.RemoveCurrentCollider(() =>
                   {
                       tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                       {
                           HideTransform(tool.transform);
                           ShowTransform(bananaTool.transform.parent);
                           AudioManager.Instance.PlaySoundEffect("Vo/23");
                       };
                   });
                   BlockLayer.Remove();
               }));
           });

    }

    /// <summary>
    /// The banana step has no armature animation and no return trip. On arrival the target slot
    /// switches to display 0, the banana tool is deactivated, the board slides out and the stir
    /// tool slides in.
    /// </summary>
    void OnBananaToolHoverTarget(CollisionTriggerTool tool)
    {
        Transform current = tool.currentCollider.transform;
        Transform txtTrans = current.Find("UIArrow");
        if (txtTrans)
            txtTrans.gameObject.SetActive(false);

        tool.SetDragEnable(false);
        Vector3 endPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;

        BlockLayer.Show("BlockLayer2");
        Slot targetSlot = current.GetComponentInParent<Slot>();
        tool.transform.DOMove(endPos, 0.5f).SetRelative(true).OnComplete(
            delegate {
                AudioManager.Instance.PlaySoundEffect("pour_solid");
                targetSlot.displayIndex = 0;
                tool.gameObject.SetActive(false);

                HideTransform(bananaBoard);
                ShowTransform(stirTool.transform);
                AudioManager.Instance.PlaySoundEffect("Vo/24");
                BlockLayer.Remove();
            });
    }

    /// <summary>
    /// Every hover sets the animator speed to 0.5. The listeners added in OnStart set it to 0 when
    /// the tool leaves the target or ends, so 2stir advances only while the stir tool is held over
    /// the target.
    /// </summary>
    void OnStirToolHoverTarget(CollisionTriggerTool tool)
    {
        Transform current = tool.currentCollider.transform;
        Transform txtTrans = current.Find("UIArrow");
        if (txtTrans)
            txtTrans.gameObject.SetActive(false);

        if (!isOnStir)
        {
            BlockLayer.Show("BlockLayer2");
            // When 2stir completes, the tool is sent back with dragging disabled and then slides
            // out before OnComplete runs. The BlockLayer shown here stays up until OnFinished
            // removes it.
            mainArmature.PlayAnimation("2stir", () =>
            {
                tool.drager.BackPosition();
                tool.SetDragEnable(false);
                tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                {
                    HideTransform(tool.transform, () => { OnComplete(); });
                };
            });
        }

        isOnStir = true;
        mainArmature.animator.speed = 0.5f;


    }

    void ShowTransform(Transform t)
    {
        // The side is chosen from the current x before the shift. An object at x=3 jumps to 8 and
        // eases back to 3, while one at x=-3 jumps to -8 and eases back.
        float per = 5;
        if (t.position.x < 0)
            per = -per;

        t.position += new Vector3(per, 0f, 0f);
        t.localScale = Vector3.one;
        t.DOMoveX(-per, 0.5f).SetRelative(true).SetEase(Ease.OutBack);
    }

    void HideTransform(Transform t, System.Action callBack = null)
    {
        // Moves the object 5 units outward on its own side. The callback runs before the object is
        // deactivated.
        float per = 5;
        if (t.position.x < 0)
            per = -per;

        t.DOMoveX(per, 0.7f).SetRelative(true).SetEase(Ease.InBack).OnComplete(delegate {
            if (callBack!=null)
                callBack();
            t.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Fades in at startPos, moves to endPos as an absolute world position, fades out and pauses
    /// 0.2 s, then repeats. With DOTween a loopCount of -1 loops forever, so the hiding callback is
    /// attached only for a positive count.
    /// </summary>
    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during, int loopCount)
    {
        handUITip.gameObject.SetActive(true);
        handUITip.position = startPos;

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(1.0f, 0.2f));
        m_HandTipQue.Append(handUITip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(loopCount, LoopType.Restart);
        m_HandTipQue.Play();

        if (loopCount > 0)
            m_HandTipQue.OnComplete(delegate ()
            {
                handUITip.gameObject.SetActive(false);
            });
    }

    public void HideHandTip()
    {
        Debug.Log("HideHandTip");
        // Kill(false) stops the sequence without completing it, so any OnComplete hider does not
        // run and the object is hidden here instead.
        m_HandTipQue.Kill(false);
        handUITip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Marks the step finished, then plays the particle and sound and closes the popup after one
    /// second.
    /// </summary>
    private void OnComplete()
    {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    private IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1);
        Close();
        // Removes the BlockLayer left up by the stir step, after Close.
        BlockLayer.Remove();
        yield break;
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        // Sets checkViewLoaded before the base Start runs. Returning the base enumerator lets
        // Unity run it as this Start coroutine.
        checkViewLoaded = Level2.LevelPageManager.Instance.gameViewController;
        return base.Start();

    }

    protected override void OnStart()
    {
        base.OnStart();

        honeyTool.drager.OnTweenOverAction += (UGUIDrag obj) =>
        {
            // Runs each time the honey tool's drag tween ends, putting honeyBase back to standby.
            honeyBase.animator.Play("1standby");
        };
        honeyTool.dragHideTip = handUITip.gameObject;
        // These two listeners pause the stir animation that OnStirToolHoverTarget resumes.
        stirTool.onToolEnd.AddListener(() => { mainArmature.animator.speed = 0f; });
        stirTool.onHoverOutCollisionsEvt.AddListener(() => { mainArmature.animator.speed = 0f; });
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The hint loops forever from just above the honey tool toward (0,0.5,0), and takes 3 s
        // per pass.
        ShowHandTip(honeyTool.transform.position + new Vector3(0.5f, 1f, 0),
     new Vector3(0, 0.5f, 0), 3f, -1);


        AudioManager.Instance.PlaySoundEffect("Vo/22");
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (_isFinished)
            Level2.LevelPageManager.Instance.gameViewController.SendMessage("OnMakeHairMaskDone");

    }

}

/// <summary>
/// Two touch areas each advance their hair slot's display on tap, and the popup finishes once both
/// have reached their last display.
/// </summary>
public class TieHairPopupController : BasePopUp
{
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;
    public Armature mainArmature;
    public UITouchScale leftTouch;
    public UITouchScale rightTouch;

    bool _isFinished = false;
    Sequence m_HandTipQue;

    void Awake()
    {
        // The touches stay disabled until OnShow, so taps before the popup is shown do nothing.
        leftTouch.enabled = false;
        rightTouch.enabled = false;
        leftTouch.onTouchDown.AddListener(() => { OnHairTouch(leftTouch); });
        rightTouch.onTouchDown.AddListener(() => { OnHairTouch(rightTouch); });
    }

    void OnHairTouch(UITouchScale touch)
    {
        Slot targetHair = touch.GetComponentInParent<Slot>();
        int currentIdx = targetHair.displayIndex;
        // The last usable display index is childCount-2. With 4 children that is 2, so taps move
        // from 0 to 1 and then to 2, where the touch is disabled and OnHairDone runs.
        int maxHairIdx = targetHair.transform.childCount - 2;
        if (++currentIdx <= maxHairIdx)
        {
            targetHair.displayIndex = currentIdx;
            if (currentIdx == maxHairIdx)
            {
                touch.enabled = false;
                OnHairDone();
            }
        }
        // Any tap hides the click hint, including taps after a side is done.
        handClickTip.gameObject.SetActive(false);
    }

    void OnHairDone()
    {
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // The first side to finish only plays the sound. Completion needs both touches disabled.
        if (!leftTouch.enabled && !rightTouch.enabled)
        {
            OnComplete();
            doneParticle.Play();
        }
    }

    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during, int loopCount)
    {
        handUITip.gameObject.SetActive(true);
        handUITip.position = startPos;

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(1.0f, 0.2f));
        m_HandTipQue.Append(handUITip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(loopCount, LoopType.Restart);
        m_HandTipQue.Play();

        if (loopCount > 0)
            m_HandTipQue.OnComplete(delegate ()
            {
                handUITip.gameObject.SetActive(false);
            });
    }

    public void HideHandTip()
    {
        m_HandTipQue.Kill(false);
        handUITip.gameObject.SetActive(false);
    }

    private void OnComplete()
    {
        _isFinished = true;
        StartCoroutine(OnFinished());
    }

    private IEnumerator OnFinished()
    {
        // This popup shows its own BlockLayer here, covering the one-second wait before closing.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1);
        Close();
        BlockLayer.Remove();
        yield break;
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        checkViewLoaded = Level2.LevelPageManager.Instance.gameViewController;
        return base.Start();

    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        leftTouch.enabled = true;
        rightTouch.enabled = true;
        handClickTip.gameObject.SetActive(true);
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (_isFinished)
            Level2.LevelPageManager.Instance.gameViewController.SendMessage("OnTieHairDone", this);

    }
}

/// <summary>
/// Hides the arrow hint under whatever collider a tool is over, and reports to the Level3 game view
/// controller on close once it is finished.
/// </summary>
public class ChooseWallPaperPopupController : BasePopUp
{
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;

    bool _isFinished = false;

    void Awake()
    {
    }

    /// <summary>
    /// Hides the UIArrow child of the collider the tool is currently over.
    /// </summary>
    public void OnToolHover(CollisionTriggerTool tool)
    {
        //当小工具出现的时候隐藏箭头提示
        Transform current = tool.currentCollider.transform;
        Transform txtTrans = current.Find("UIArrow");
        txtTrans.gameObject.SetActive(false);
    }

    private void OnComplete()
    {
        _isFinished = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    private IEnumerator OnFinished()
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(1);
        Close();
        BlockLayer.Remove();
        yield break;
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        // Waits on the Level3 game view controller, unlike the Level2 popups above.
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
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (_isFinished)
            Level3.LevelPageManager.Instance.gameViewController.SendMessage("OnShooseWallPaperDone", this);
    }

}
