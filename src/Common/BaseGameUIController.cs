/*
 * Sets up the level UI and the wiring between its bars and the game view. Awake hides the bars,
 * tips and indicator, hooks each icon and the confirm button to send a message to the game view by
 * name, and subscribes to the Messenger progress events that OnDestroy unsubscribes. ShowSecondBar
 * must run before the confirm button is pressed, because it sets m_CurrentChoice, which names the
 * confirmation message; if it was never set, the message is "OnConfirmed". The hand tip's looping
 * sequence is kept in m_HandTipQue so that a later show or hide can kill it.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// Base of the levels' UI: the tool bar, the second bar of choices, the hand tips and the progress indicator.
// The second bar holds one icon bar per choice, named <Choice>Icons, and a ConfirmBtn: an icon sends
// OnChange<Choice>(icon) to the level's game view, the confirm button On<Choice>Confirmed().
public class BaseGameUIController : MonoBehaviour
{
    public Transform handTip;
    public Transform handClickTip;
    public RectTransform toolBar;
    public RectTransform secondBar;
    public Image progressIndicator;
    public GameObject[] levelLocks = new GameObject[0];

    Sequence m_HandTipQue;
    string m_CurrentChoice;

    protected virtual void Awake()
    {
        handTip.gameObject.SetActive(false);
        handClickTip.gameObject.SetActive(false);
        toolBar.gameObject.SetActive(false);
        secondBar.gameObject.SetActive(false);
        progressIndicator.gameObject.SetActive(false);

        foreach (Transform bar in secondBar)
        {
            if (!bar.name.EndsWith("Icons"))
                continue;
            // Drops the five-letter "Icons" suffix, so a bar named ColorIcons gives the choice
            // "Color" and its icons send OnChangeColor.
            string choice = bar.name.Substring(0, bar.name.Length - 5);
            foreach (ToolIconButton icon in bar.GetComponentsInChildren<ToolIconButton>(true))
            {
                GameObject iconObject = icon.gameObject;
                // The lambda captures this iteration's own choice and icon object, so each icon
                // sends its own bar's message with itself as the value.
                icon.onClickEvent.AddListener(() => SendToGameView("OnChange" + choice, iconObject));
            }
        }
        secondBar.Find("ConfirmBtn").GetComponent<UITouchScale>().onTouchClick.AddListener(() =>
        {
            secondBar.gameObject.SetActive(false);
            SendToGameView("On" + m_CurrentChoice + "Confirmed", null);
        });

        Messenger.AddListener<string>("event_show_progress_indicator", OnShowProgress);
        Messenger.AddListener<string, float>("event_set_progress_indicator_progress", OnSetProgress);
        Messenger.AddListener("event_hide_progress_indicator", OnHideProgress);
    }

    /// <summary>
    /// Removes the three handlers that Awake added, so Messenger events no longer reach a destroyed
    /// controller.
    /// </summary>
    void OnDestroy()
    {
        Messenger.RemoveListener<string>("event_show_progress_indicator", OnShowProgress);
        Messenger.RemoveListener<string, float>("event_set_progress_indicator_progress", OnSetProgress);
        Messenger.RemoveListener("event_hide_progress_indicator", OnHideProgress);
    }

    void SendToGameView(string methodName, object value)
    {
        // Needs GamePageManager.gamePageInstance and its view to be set up by the time an icon or
        // the confirm button is pressed.
        GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, value);
    }

    void OnShowProgress(string key)
    {
        progressIndicator.gameObject.SetActive(true);
    }

    void OnSetProgress(string key, float progress)
    {
        progressIndicator.fillAmount = progress;
    }

    void OnHideProgress()
    {
        progressIndicator.gameObject.SetActive(false);
    }

    public IEnumerator ShowUI(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        toolBar.gameObject.SetActive(true);
        Vector2 pos = toolBar.anchoredPosition;
        // The bar starts 300 units below its resting spot and springs back up with an OutBack
        // overshoot, after the optional delay.
        toolBar.anchoredPosition = new Vector2(pos.x, pos.y - 300);
        toolBar.DOAnchorPosY(pos.y, 0.5f).SetEase(Ease.OutBack);
    }

    public void HideFirstBar()
    {
        toolBar.gameObject.SetActive(false);
    }

    public void ShowSecondBar(int index)
    {
        int i = 0;
        foreach (Transform bar in secondBar)
        {
            if (!bar.name.EndsWith("Icons"))
                continue;
            // i counts only the Icons bars, so other children such as ConfirmBtn are skipped and
            // keep their state. With children ColorIcons, ConfirmBtn and PatternIcons, index 1
            // shows PatternIcons and sets the choice to "Pattern".
            bar.gameObject.SetActive(i == index);
            if (i++ == index)
                m_CurrentChoice = bar.name.Substring(0, bar.name.Length - 5);
        }
        secondBar.gameObject.SetActive(true);
        // Completing any running slide first means anchoredPosition is read at rest; reading it
        // mid-tween would make repeated calls drift the bar's resting spot.
        secondBar.DOKill(true);
        Vector2 pos = secondBar.anchoredPosition;
        secondBar.anchoredPosition = new Vector2(pos.x + 300, pos.y);
        secondBar.DOAnchorPosX(pos.x, 0.5f).SetEase(Ease.OutBack);
    }

    public T ShowSecondPopup<T>(string popupName, Transform startPos) where T : BasePopUp
    {
        // Stops the looping drag tip so that it does not keep playing over the popup.
        HideHandTip();
        return BasePopUp.Show<T>(popupName, startPos);
    }

    // The looping hand that shows a drag from startPos to endPos.
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float duration = 3f)
    {
        HideHandTip();
        handTip.gameObject.SetActive(true);
        handTip.position = startPos;
        Image hand = handTip.GetComponentInChildren<Image>();

        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(hand.DOFade(1f, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, duration).SetEase(Ease.OutSine));
        m_HandTipQue.Append(hand.DOFade(0f, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        // With a loop count of -1 the sequence repeats until HideHandTip kills it; with the
        // default duration, one cycle takes 0.2 + 3 + 0.2 + 0.2 = 3.6 seconds.
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }

    public void HideHandTip()
    {
        // Kill(false) stops the sequence without completing it, so the hand keeps its last
        // position and alpha; ShowHandTip resets the position on the next show.
        if (m_HandTipQue != null)
            m_HandTipQue.Kill(false);
        handTip.gameObject.SetActive(false);
    }

    public void ShowHandClickTip(Vector3 position)
    {
        handClickTip.position = position;
        handClickTip.gameObject.SetActive(true);
    }

    public void HideHandClickTip()
    {
        handClickTip.gameObject.SetActive(false);
    }

    public void UnlockToolsAndDecoras()
    {
        // Passing true includes icons on inactive bars, so hidden choices are unlocked as well.
        foreach (ToolIconButton icon in GetComponentsInChildren<ToolIconButton>(true))
            icon.Unlock();
    }

    public void UnlockLevels()
    {
        foreach (GameObject levelLock in levelLocks)
            levelLock.SetActive(false);
    }
}
