/*
 * Runs a popup where the player drags ingredient tools onto one target and then presses a handle
 * to run a machine. Each hover drops a copy of the ItemDemo template, showing that tool's sprite,
 * into the target and hides the tool. Once the template's parent holds four children, every tool
 * is locked and the handle is enabled. The handle plays the machine animation and shrinks the
 * copies; on completion a particle plays, and after a second the popup closes and tells the game
 * view OnMakeToothpasteDone.
 */
using Bone2D;
using DG.Tweening;
using Level4;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MakeToothpastePopupController : BasePopUp
{
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;
    public Collider2D targetCollider;
    public UITouchScale handleTouch;
    private Armature mainArmature;

    List<Transform> _addedItemList = new List<Transform>();

    /// <summary>
    /// Set only when the machine animation completes, so OnClose reports success only after that.
    /// </summary>
    private bool _isFinished;

    private void Awake()
    {
        // Kept disabled until OnItemHover finds four children under the template's parent.
        handleTouch.enabled = false;
        handleTouch.onTouchClick.AddListener(OnHandleTouch);

        mainArmature = container.GetComponentInChildren<Armature>();
    }

    private void InitTools()
    {
        var tools = container.GetComponentsInChildren<CollisionTriggerTool>();
        for (var i = 0; i < tools.Length; ++i)
        {
            var tool = tools[i];
            // Every tool shares targetCollider and its UIArrow child as its indicator.
            var toolArrow = targetCollider.transform.Find("UIArrow");
            tool.AddCollider(targetCollider, toolArrow.gameObject);

            tool.onHoverCollisionsEvt.AddListener(() => { OnItemHover(tool); });
        }
    }

    private void OnItemHover(CollisionTriggerTool tool)
    {
        var colliderTrans = tool.currentCollider.transform;
        var toolIndicator = colliderTrans.Find("UIArrow");
        toolIndicator.gameObject.SetActive(false);

        var demo = colliderTrans.Find("Container/ItemDemo");
        var demoCopy = Instantiate(demo);
        // The copy is parented next to the template, so it counts toward that parent's children.
        demoCopy.SetParent(demo.parent);
        demoCopy.gameObject.SetActive(true);
        demoCopy.GetComponent<Image>().sprite = tool.GetComponent<Image>().sprite;
        demoCopy.GetComponent<Image>().SetNativeSize();
        demoCopy.position = tool.transform.position;
        demoCopy.localScale = Vector3.one;

        demoCopy.DOScale(Vector3.one * 0.5f, 0.5f);

        tool.SetDragEnable(false);
        tool.gameObject.SetActive(false);

        _addedItemList.Add(demoCopy.transform);

        // The template is itself one of the children, so with no other children 4 means three
        // copies. The check is for exactly 4, so it triggers on only that one hover.
        if (demo.parent.childCount == 4)
        {
            var tools = container.GetComponentsInChildren<CollisionTriggerTool>();
            foreach (var item in tools)
                item.SetDragEnable(false);

            handleTouch.enabled = true;
            handClickTip.transform.position = handleTouch.transform.position;
            handClickTip.gameObject.SetActive(true);
        }

        LevelPageManager.Instance.uiController.HideHandTip();
        AudioManager.Instance.PlaySoundEffect("powder", volume: 1);
    }

    private void OnHandleTouch()
    {
        // The block layer stays up through the animation and the 1 second wait, and is removed in
        // OnFinished after Close.
        BlockLayer.Show("BlockLayer2");

        handClickTip.gameObject.SetActive(false);
        handleTouch.enabled = false;

        AudioManager.Instance.PlaySoundEffect("run_machine", volume: 1);
        mainArmature.PlayAnimation("2action", () => { OnComplete(); });

        foreach (var item in _addedItemList)
            item.DOScale(Vector3.zero, 4f);
    }

    private void OnComplete()
    {
        _isFinished = true;

        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny", volume: 1);

        StartCoroutine(OnFinished());
    }

    private IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1f);
        Close();
        BlockLayer.Remove();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        // Assigned before base.Start runs, so the base start sequence already has the level view.
        checkViewLoaded = LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        InitTools();
    }

    protected override void OnShow()
    {
        base.OnShow();
        LevelPageManager.Instance.uiController.ShowHandTip(handUITip.transform.position, targetCollider.transform.position, 3f);
    }

    protected override void OnClose()
    {
        base.OnClose();

        if (_isFinished)
        {
            LevelPageManager.Instance.gameViewController.SendMessage("OnMakeToothpasteDone");
        }
    }
}
