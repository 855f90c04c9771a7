/*
 * Each press pops the object to 1.1 times its scale over 0.1 s and back over 0.1 s while raising
 * onTouchDown at once; a finished click raises onTouchClick.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// A UI button that pops when pressed: onTouchDown on press, onTouchClick on click.
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public UnityEvent onTouchDown = new UnityEvent();
    public UnityEvent onTouchClick = new UnityEvent();

    /// <summary>
    /// The scale seen in Awake, so a press during a pop still returns to it and repeated presses
    /// never compound (1 → 1.1 → 1, not 1.21).
    /// </summary>
    Vector3 m_Scale;

    void Awake()
    {
        m_Scale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(m_Scale * 1.1f, 0.1f).OnComplete(() => transform.DOScale(m_Scale, 0.1f));
        onTouchDown.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onTouchClick.Invoke();
    }
}
