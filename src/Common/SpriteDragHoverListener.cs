/*
 * Couples a SpriteDrag to a set of drop targets. Picking the object up shows the indicators of the
 * targets still listed, each drag move tests the object's position against the listed targets, and
 * letting go hides the indicators again. AddSpecifiedTarget and RemoveSpecifiedTarget change the
 * targets and their optional indicators at run time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Listens to its SpriteDrag: the dragged object entering one of its specified targets raises
// callBack.OnHoverEnterEvent(dragged, target); a drag starting raises callBack.OnPickEvent(dragged).
public class SpriteDragHoverListener : MonoBehaviour
{
    [Serializable]
    public class CallBack
    {
        public UnityEventExt2 OnHoverEnterEvent = new UnityEventExt2();
        public UnityEventExt1 OnPickEvent = new UnityEventExt1();
    }

    public SpriteDrag dragger;
    public CallBack callBack = new CallBack();
    public List<Collider2D> specifiedTargets = new List<Collider2D>();

    /// <summary>
    /// One indicator per target. An entry stays after its target is removed, but ShowIndicators
    /// shows only those whose target is still listed.
    /// </summary>
    readonly Dictionary<Collider2D, Transform> m_Indicators = new Dictionary<Collider2D, Transform>();
    /// <summary>
    /// The target hit on the last move, or null once the position left every target, so leaving and
    /// re-entering the same target raises the enter event again.
    /// </summary>
    Collider2D m_Hovered;

    void Awake()
    {
        // A SpriteDrag must be set or found on this object, or the subscriptions below throw.
        if (!dragger)
            dragger = GetComponent<SpriteDrag>();
        dragger.OnBeginDragAction += drag =>
        {
            ShowIndicators(true);
            callBack.OnPickEvent.Invoke(gameObject);
        };
        dragger.OnDragAction += drag => CheckHover();
        dragger.OnEndDragAction += drag => ShowIndicators(false);
    }

    void CheckHover()
    {
        // Tests the object's pivot position, not its collider. Where targets overlap, the first in
        // list order wins, and disabled or destroyed colliders are skipped.
        Collider2D hit = specifiedTargets.Find(c => c && c.enabled && c.OverlapPoint(transform.position));
        // Moves over A, A, nothing, A raise the enter event on the first and the fourth move only.
        if (hit && hit != m_Hovered)
            callBack.OnHoverEnterEvent.Invoke(gameObject, hit.gameObject);
        m_Hovered = hit;
    }

    void ShowIndicators(bool show)
    {
        foreach (var pair in m_Indicators)
            if (pair.Value && specifiedTargets.Contains(pair.Key))
                pair.Value.gameObject.SetActive(show);
    }

    public void AddSpecifiedTarget(Collider2D target, Transform indicator = null)
    {
        if (!specifiedTargets.Contains(target))
            specifiedTargets.Add(target);
        // A null indicator keeps any indicator given earlier for this target.
        if (indicator)
            m_Indicators[target] = indicator;
    }

    public void HideTargetIndicator(GameObject target)
    {
        foreach (var pair in m_Indicators)
            if (pair.Key.gameObject == target && pair.Value)
                pair.Value.gameObject.SetActive(false);
    }

    public void RemoveSpecifiedTarget(GameObject target, bool disableCollider = false)
    {
        // Matches by GameObject, so only the first listed collider on that object is removed.
        Collider2D col = specifiedTargets.Find(c => c.gameObject == target);
        if (!col)
            return;
        HideTargetIndicator(target);
        specifiedTargets.Remove(col);
        if (disableCollider)
            col.enabled = false;
    }
}
