using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// An icon of a choice bar; a locked icon (with its lock mark) ignores clicks until Unlock.
public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public bool isLocked;
    public GameObject lockMark;
    public UnityEvent onClickEvent = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isLocked)
            onClickEvent.Invoke();
    }

    public void Unlock()
    {
        isLocked = false;
        if (lockMark)
            lockMark.SetActive(false);
    }
}
