using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// A UI button that pops when pressed: onTouchDown on press, onTouchClick on click.
public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public UnityEvent onTouchDown = new UnityEvent();
    public UnityEvent onTouchClick = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 scale = transform.localScale;
        transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() => transform.DOScale(scale, 0.1f));
        onTouchDown.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onTouchClick.Invoke();
    }
}
