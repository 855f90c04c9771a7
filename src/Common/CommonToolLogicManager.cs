using System;
using Bone2D;
using DG.Tweening;
using UnityEngine;

// The tool steps the level views share, called from their hover handlers.
public class CommonToolLogicManager
{
    static CommonToolLogicManager m_Instance;

    public static CommonToolLogicManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new CommonToolLogicManager();
            return m_Instance;
        }
    }

    // The tool stops dragging and moves onto its current target (+ offset), then onDone.
    public void HandleMoveToTarget(CollisionTriggerTool tool, Action onDone, float duration = 0.5f, Vector3 offset = default(Vector3))
    {
        // Dragging stays off after onDone; turning it back on is the caller's part.
        tool.SetDragEnable(false);
        tool.transform.DOMove(tool.currentCollider.transform.position + offset, duration).OnComplete(() =>
        {
            if (onDone != null)
                onDone();
        });
    }

    // Each hover takes step off the target's slot, which fades; at the end the slot is hidden.
    public void HandleEraseSlot(CollisionTriggerTool tool, Action onDone, float step, bool disableCollider)
    {
        HandleProgress(tool, onDone, step, disableCollider, (slot, progress) =>
        {
            SetAlpha(slot, 1f - progress);
            if (progress >= 1f)
                slot.displayIndex = -1;
        });
    }

    // Each hover brings the target's slot in by step.
    public void HandleDisplaySlot(CollisionTriggerTool tool, Action onDone, float step, bool disableCollider)
    {
        HandleProgress(tool, onDone, step, disableCollider, (slot, progress) =>
        {
            slot.displayIndex = 0;
            SetAlpha(slot, progress);
        });
    }

    // Each hover works the target by step, nothing shown.
    public void HandleHookTool(CollisionTriggerTool tool, Action onDone, float step)
    {
        HandleProgress(tool, onDone, step, true, null);
    }

    // The progress of each target is kept in a HandleTarget on it; a finished target is dropped, and once
    // none is left the tool goes back and onDone runs when it is back.
    void HandleProgress(CollisionTriggerTool tool, Action onDone, float step, bool disableCollider, Action<Slot, float> show)
    {
        Collider2D target = tool.currentCollider;
        // Progress lives on the target object, so it survives hover-outs and new drags.
        HandleTarget handle = target.GetComponent<HandleTarget>();
        if (!handle)
            handle = target.gameObject.AddComponent<HandleTarget>();
        // Clamped at 1: with step 0.25 the fourth hover finishes the target.
        handle.userFloat = Mathf.Min(1f, handle.userFloat + step);
        if (show != null)
            show(target.GetComponentInParent<Slot>(), handle.userFloat);
        if (handle.userFloat < 1f)
            return;

        // The callback runs only once no target is left; until then the tool keeps dragging.
        tool.RemoveCurrentCollider(() =>
        {
            tool.HoverOut();
            tool.SetDragEnable(false);
            Action<UGUIDrag> back = null;
            back = drag =>
            {
                // Unsubscribes itself so onDone runs for this return only.
                tool.drager.OnTweenOverAction -= back;
                // onDone is called without a null check, so it must be given.
                onDone();
            };
            tool.drager.OnTweenOverAction += back;
            tool.drager.BackPosition();
        }, disableCollider);
    }

    static void SetAlpha(Slot slot, float alpha)
    {
        Color color = slot.color;
        color.a = alpha;
        slot.color = color;
    }
}
