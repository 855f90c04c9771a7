/*
 * Moves a UI tool with the pointer while keeping the grab offset, and reports each drag phase
 * through events. It leaves the drop to its listeners, who either call BackPosition or leave the
 * tool where it is. BackPosition slides the tool back or pops it back by scale, and it raises
 * start and finish events around the tween. The start position and scale are taken in Awake and
 * retaken at each accepted drag.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

// Drags a UI tool with the pointer; BackPosition takes it back where the drag began.
// A tool whose UIToolCompleteCheck is not touch-enabled, or is a click tool, does not drag.
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// TweenPosition slides the tool back, and TweenScale makes it grow back from nothing at its
    /// start position.
    /// </summary>
    public enum DragBackEffect { TweenPosition, TweenScale }

    public DragBackEffect backEffect;
    public float backDuration = 0.5f;
    public Transform triggerPos;

    public event Action<UGUIDrag> OnTweenStartAction;
    public event Action<UGUIDrag> OnTweenOverAction;
    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;

    Vector3 m_StartPos;
    Vector3 m_StartScale;
    Vector3 m_Offset;
    bool m_Dragging;

    void Awake()
    {
        // Saved here so that BackPosition called before any drag returns the tool to where it was
        // first placed.
        m_StartPos = transform.position;
        m_StartScale = transform.localScale;
    }

    void OnDisable()
    {
        // A drag cut off by disabling leaves no state behind, so a late OnDrag or OnEndDrag is
        // ignored.
        m_Dragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        UIToolCompleteCheck check = GetComponent<UIToolCompleteCheck>();
        // A refused drag leaves m_Dragging false, so the later drag calls do nothing and raise no
        // events.
        if (check && (!check.touchEnable || check.clickTool))
            return;

        m_Dragging = true;
        // Stops a running back tween so it cannot pull against the pointer. The tween's OnComplete
        // then does not fire.
        transform.DOKill();
        // Taken from where the tool is now, so a drag that interrupts a back tween makes that
        // midway point the new start.
        m_StartPos = transform.position;
        m_StartScale = transform.localScale;
        // With the tool at (3,1) and the pointer at (2,1), the offset is (1,0), and the tool stays
        // one unit to the right of the pointer.
        m_Offset = transform.position - PointerWorld(eventData);
        if (OnBeginDragAction != null)
            OnBeginDragAction(this, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_Dragging)
            return;
        transform.position = PointerWorld(eventData) + m_Offset;
        if (OnDragAction != null)
            OnDragAction(this, eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_Dragging)
            return;
        m_Dragging = false;
        // Ending a drag does not move the tool; the listeners decide whether to call BackPosition.
        if (OnEndDragAction != null)
            OnEndDragAction(this, eventData);
    }

    public void BackPosition()
    {
        BackPosition(backEffect, backDuration);
    }

    public void BackPosition(DragBackEffect effect, float duration)
    {
        // Cleared first so that a drag still under way stops following the pointer.
        m_Dragging = false;
        if (OnTweenStartAction != null)
            OnTweenStartAction(this);

        transform.DOKill();
        Tweener back;
        if (effect == DragBackEffect.TweenScale)
        {
            transform.position = m_StartPos;
            transform.localScale = Vector3.zero;
            back = transform.DOScale(m_StartScale, duration);
        }
        else
        {
            back = transform.DOMove(m_StartPos, duration);
        }
        // Runs only when the tween finishes; a tween stopped by DOKill, as at a new drag, never
        // raises OnTweenOverAction.
        back.OnComplete(() =>
        {
            if (OnTweenOverAction != null)
                OnTweenOverAction(this);
        });
    }

    Vector3 PointerWorld(PointerEventData eventData)
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
        // The tool keeps its own depth, whatever depth the camera conversion gives.
        world.z = transform.position.z;
        return world;
    }
}
