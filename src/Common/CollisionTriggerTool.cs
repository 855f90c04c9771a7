/*
 * Hooks its UGUIDrag's begin, drag and end actions in Awake and, on each drag move, tests the
 * trigger point against the target list. m_IsHover makes the entry effects (the use object and the
 * sound) start once per entry, and HoverOut undoes them. The tool steps remove finished targets
 * through RemoveTargetCollider; the callback runs when a removal leaves the list empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// The game's tool: dragged (by its UGUIDrag) over its target colliders. While its trigger point is inside a
// target, every drag move raises onHoverCollisionsEvt with currentCollider set; leaving raises
// onHoverOutCollisionsEvt; letting go raises onToolEnd and sends the tool back.
public class CollisionTriggerTool : MonoBehaviour
{
    public UGUIDrag drager;
    public List<Collider2D> colliders = new List<Collider2D>();
    public Collider2D currentCollider;
    public GameObject dragHideTip;
    public GameObject tool_use_go;
    public string useSound;

    public UnityEvent onHoverCollisionsEvt = new UnityEvent();
    public UnityEvent onHoverOutCollisionsEvt = new UnityEvent();
    public UnityEvent onToolEnd = new UnityEvent();

    readonly Dictionary<Collider2D, GameObject> m_Arrows = new Dictionary<Collider2D, GameObject>();
    bool m_IsHover;

    public int targetColliderCount { get { return colliders.Count; } }

    void Awake()
    {
        // Falls back to a UGUIDrag on the same object; one must exist, or the subscriptions below
        // throw.
        if (!drager)
            drager = GetComponent<UGUIDrag>();
        drager.OnBeginDragAction += OnBeginDrag;
        drager.OnDragAction += OnDragMove;
        drager.OnEndDragAction += OnEndDrag;
        if (tool_use_go)
            tool_use_go.SetActive(false);
    }

    void OnBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        if (dragHideTip)
            dragHideTip.SetActive(false);
    }

    void OnDragMove(UGUIDrag drag, PointerEventData eventData)
    {
        Vector3 point = drager.triggerPos ? drager.triggerPos.position : transform.position;
        // Picks the first target in list order that still exists, is enabled and active, and
        // contains the point.
        Collider2D hit = colliders.Find(c => c && c.enabled && c.gameObject.activeInHierarchy && c.OverlapPoint(point));
        if (hit)
        {
            // currentCollider is updated on every move inside a target and is not cleared by
            // HoverOut, so it still names the last target hit.
            currentCollider = hit;
            if (!m_IsHover)
            {
                m_IsHover = true;
                if (tool_use_go)
                    tool_use_go.SetActive(true);
                if (!string.IsNullOrEmpty(useSound))
                    AudioManager.Instance.PlayMusic(useSound, 1f, true, false);
            }
            // Raised on every move while inside, which is how subclasses and the tool steps
            // advance their per-hover progress.
            OnHover();
        }
        else if (m_IsHover)
        {
            HoverOut();
        }
    }

    void OnEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Letting go inside a target still runs HoverOut, so the use object and sound stop before
        // the tool goes back.
        if (m_IsHover)
            HoverOut();
        onToolEnd.Invoke();
        drager.BackPosition();
    }

    protected virtual void OnHover()
    {
        onHoverCollisionsEvt.Invoke();
    }

    public void HoverOut()
    {
        m_IsHover = false;
        if (tool_use_go)
            tool_use_go.SetActive(false);
        StopSounds();
        onHoverOutCollisionsEvt.Invoke();
    }

    public void AddCollider(Collider2D col, GameObject arrow = null)
    {
        // A target is listed only once; a new arrow for the same collider replaces the old one.
        if (!colliders.Contains(col))
            colliders.Add(col);
        if (arrow)
            m_Arrows[col] = arrow;
    }

    public void RemoveCurrentCollider(Action onRemoved, bool disableCollider = false)
    {
        RemoveTargetCollider(currentCollider, onRemoved, disableCollider);
    }

    // Drops the target (and hides its arrow); disableCollider also turns its collider off.
    // Once no target is left, onRemoved runs.
    public void RemoveTargetCollider(Collider2D col, Action onRemoved, bool disableCollider)
    {
        // col must not be null, because the arrow lookup throws on a null key.
        colliders.Remove(col);
        GameObject arrow;
        if (m_Arrows.TryGetValue(col, out arrow) && arrow)
            arrow.SetActive(false);
        if (disableCollider)
            col.enabled = false;
        // Runs on any call that leaves the list empty: with two targets, the first removal does
        // nothing and the second calls onRemoved.
        if (colliders.Count == 0 && onRemoved != null)
            onRemoved();
    }

    public void SetDragEnable(bool enable)
    {
        drager.enabled = enable;
    }

    public void StopSounds()
    {
        if (!string.IsNullOrEmpty(useSound))
            AudioManager.Instance.StopMusicByPath(useSound);
    }
}
