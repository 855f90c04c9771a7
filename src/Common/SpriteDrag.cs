using System;
using DG.Tweening;
using UnityEngine;

// Drags a world sprite (with a Collider2D) with the mouse; let go, it goes back home.
public class SpriteDrag : MonoBehaviour
{
    public bool touchEnable = true;
    public float backDuration = 0.3f;

    public event Action<SpriteDrag> OnBeginDragAction;
    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnEndDragAction;

    Vector3 m_Home;
    Vector3 m_Offset;
    bool m_Dragging;

    void OnMouseDown()
    {
        if (!touchEnable || !enabled)
            return;
        m_Dragging = true;
        transform.DOKill();
        m_Home = transform.position;
        m_Offset = transform.position - MouseWorld();
        if (OnBeginDragAction != null)
            OnBeginDragAction(this);
    }

    void OnMouseDrag()
    {
        if (!m_Dragging)
            return;
        transform.position = MouseWorld() + m_Offset;
        if (OnDragAction != null)
            OnDragAction(this);
    }

    void OnMouseUp()
    {
        if (!m_Dragging)
            return;
        m_Dragging = false;
        if (OnEndDragAction != null)
            OnEndDragAction(this);
        transform.DOMove(m_Home, backDuration);
    }

    // Stops the drag where it is: the caller takes the object over.
    public void PauseDragState()
    {
        m_Dragging = false;
    }

    // Ends the drag and makes position the new home, going there.
    public void EndDragAndBackPosition(Vector3 position)
    {
        m_Dragging = false;
        m_Home = position;
        transform.DOMove(position, backDuration);
    }

    Vector3 MouseWorld()
    {
        Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        world.z = transform.position.z;
        return world;
    }
}
