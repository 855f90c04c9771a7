/*
 * Popup where the player picks a bungee. In Awake, each icon bar under secondIconsParent is wired
 * so that its icons call an OnChange method by name. On show, the first bar slides into
 * secondContent. A pick changes the armature's bungee slot and switches the close button's
 * display. Closing after a pick plays a particle and a sound, waits, then notifies the Level2 game
 * view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;
using System.Linq;

public class ChooseBungeePopupController : BasePopUp {

    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem doneParticle;
    public Armature mainArmature;
    public RectTransform secondBarUI;
    public RectTransform secondContent;
    public RectTransform secondIconsParent;

    bool _isFinished;
    Slot bungeeSlot;
    DisplaySpriteFrames closeBtn;

    void Awake () {
        // Every bar starts hidden, and its icons' click listeners are replaced so each click sends
        // the bar's handler name with the clicked icon's GameObject.
        foreach (RectTransform bar in secondIconsParent)
        {
            bar.gameObject.SetActive(false);

            // Drops the last five characters of the bar name, so a bar named BungeeIcons routes to
            // OnChangeBungee; a name shorter than five characters makes Substring throw.
            string methodName = "OnChange" + bar.name.Substring(0, bar.name.Length - 5);
            foreach (Transform icon in bar)
            {
                ToolIconButton btn = icon.GetComponent<ToolIconButton>();
                btn.onClickEvent.RemoveAllListeners();
                btn.onClickEvent.AddListener(() =>
                {
                    gameObject.SendMessage(methodName, btn.gameObject);
                });
            }
        }
    }

    public void OnChangeBungee(GameObject go)
    {
        // The icon's sibling position becomes the slot's display index, so icon order in the bar
        // must match the slot's display order.
        int index = DisplayGameObjects.GetIndexInParent(go);
        if (bungeeSlot == null)
        {
            bungeeSlot = mainArmature.transform.Find("slots/bungee").GetComponent<Slot>();
        }
        bungeeSlot.displayIndex = index;

        if (closeBtn == null)
        {
            closeBtn = container.Find("UI/CloseBtn").GetComponent<DisplaySpriteFrames>();
        }
        // Display 1 on the close button marks that a choice was made; Close checks it to choose
        // the finishing path.
        closeBtn.displayIndex = 1;
    }

    void ShowSecondUI()
    {
        secondBarUI.gameObject.SetActive(true);

        ShowSecondBar(0);
    }

    public void ShowSecondBar(int index)
    {
        // GetChild throws for an out-of-range index; the check below only covers a child without a
        // RectTransform.
        RectTransform bar = secondIconsParent.GetChild(index).GetComponent<RectTransform>();
        if (bar)
        {
            ShowSecondBar(bar);
        }
    }

    public void ShowSecondBar(RectTransform bar)
    {
        ClearSecondBarContent();

        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;

        // The bar starts 30% of its width to the right (a 400-wide bar starts at x 120), then
        // slides to 0 over 1 s after a 0.1 s delay; DOKill first stops any earlier slide of the
        // same bar.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        bar.DOKill();
        bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

    void ClearSecondBarContent()
    {
        // Only the first child is moved back under the popup, parked off-screen and hidden, which
        // is enough because ShowSecondBar clears before each insert.
        if(secondContent.childCount > 0)
        {
            RectTransform currentBar = secondContent.GetChild(0) as RectTransform;
            currentBar.SetParent(transform);
            currentBar.anchoredPosition = new Vector2(2000, 2000);
            currentBar.gameObject.SetActive(false);
        }
    }
    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during, int loopCount)
    {
        handUITip.gameObject.SetActive(true);
        handUITip.position = startPos;

        // One loop is fade-in 0.2 s, the move, fade-out 0.2 s and a 0.2 s pause, so a during of 1
        // gives 1.6 s per loop.
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(1f, 0.2f));
        m_HandTipQue.Append(handUITip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handUITip.GetComponentInChildren<Image>().DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(loopCount);
        m_HandTipQue.Play();

        // Hiding on completion is attached only for a positive count; otherwise HideHandTip has to
        // hide the tip.
        if (loopCount > 0)
        {
            m_HandTipQue.OnComplete(() =>
            {
                handUITip.gameObject.SetActive(false);
            });
        }
    }

    public void HideHandTip()
    {
		m_HandTipQue.Kill(false); 
        handUITip.gameObject.SetActive(false);
    }

	DG.Tweening.Sequence m_HandTipQue; 

	public override void Close (){
		BlockLayer.Show("BlockLayer2");

        if (closeBtn != null && closeBtn.displayIndex == 1)
        {
            StartCoroutine(OnFinished());
        }else
        {
            base.Close();
        }
	}

    IEnumerator OnFinished()
    {
        // Set before the wait so that OnClose sees it and sends the done message.
        _isFinished = true;

        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        yield return new WaitForSeconds(1f);
        base.Close();
    }

    protected override void OnUnlockContents(){

		// Only bars currently inside secondContent are unlocked; bars parked under the popup are
		// not.
		foreach(RectTransform bar in secondContent){
			UnlockToolIcons (bar);
		}
	}

	protected override IEnumerator Start ()
	{
		checkViewLoaded = Level2.LevelPageManager.Instance.gameViewController;
		return base.Start ();
	}

	protected override void OnStart(){
		base.OnStart ();
	}

	protected override void OnShow(){
		base.OnShow();

        ShowSecondUI();
    }

	protected override void OnClose(){
		base.OnClose ();

		BlockLayer.Remove ();

		if (_isFinished) {
            Level2.LevelPageManager.Instance.gameViewController.SendMessage("OnChooseBungeeDone", this);
        }
	}

}
