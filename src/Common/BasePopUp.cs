/*
 * Shared lifecycle for popups made from Resources prefabs. Show instantiates the prefab, names it
 * after its resource path and records it in a static list of open popups. Start waits for the
 * optional view to load and calls OnStart. It then tweens the container from startPos back to its
 * placed position while growing it from zero, and calls OnShow after the half-second tween. Close
 * runs only once: it leaves the list, shrinks the container, and only then calls OnClose and
 * destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// Base of the popups: Show<T> opens one from its prefab in Resources; it opens once the page's view has
// loaded (growing out of startPos) and Close shrinks it away and destroys it.
public abstract class BasePopUp : MonoBehaviour
{
    public Transform container;

    protected BaseView checkViewLoaded;

    /// <summary>
    /// The list is static, so it outlives scenes; popups destroyed without Close are pruned only in
    /// UnlockOpenPopups.
    /// </summary>
    static readonly List<BasePopUp> m_OpenPopups = new List<BasePopUp>();
    Transform m_StartPos;
    bool m_Closing;

    public static T Show<T>(string popupName, Transform startPos = null) where T : BasePopUp
    {
        GameObject popup = Instantiate(Resources.Load<GameObject>(popupName));
        // Naming the object after its resource path lets subclasses build message names from name.
        popup.name = popupName;
        T controller = popup.GetComponent<T>();
        controller.m_StartPos = startPos;
        m_OpenPopups.Add(controller);
        return controller;
    }

    // After a purchase: every open popup unlocks what it holds.
    public static void UnlockOpenPopups()
    {
        // This drops entries whose objects were destroyed, which the engine's null check reports
        // as false.
        m_OpenPopups.RemoveAll(p => !p);
        // A copy is iterated, so an unlock handler that closes a popup can change the list safely.
        foreach (BasePopUp popup in m_OpenPopups.ToArray())
            popup.OnUnlockContents();
    }

    protected virtual IEnumerator Start()
    {
        // With no view set, the loop ends at once.
        while (checkViewLoaded && !checkViewLoaded.isLoaded)
            yield return null;

        OnStart();

        // The container's authored local position is the target it moves back to.
        Vector3 home = container.localPosition;
        if (m_StartPos)
            container.position = m_StartPos.position;
        container.localScale = Vector3.zero;
        container.DOLocalMove(home, 0.5f);
        container.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);

        OnShow();
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    public virtual void Close()
    {
        // Repeated calls are ignored, so OnClose and Destroy happen only once.
        if (m_Closing)
            return;
        m_Closing = true;
        m_OpenPopups.Remove(this);
        container.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            OnClose();
            Destroy(gameObject);
        });
    }

    protected virtual void OnClose()
    {
    }

    protected abstract void OnUnlockContents();

    protected void UnlockToolIcons(RectTransform bar)
    {
        foreach (ToolIconButton icon in bar.GetComponentsInChildren<ToolIconButton>(true))
            icon.Unlock();
    }

    protected IEnumerator DelayCallFunc(float delay, Action callBack)
    {
        return BaseView.Delay(delay, callBack);
    }
}
