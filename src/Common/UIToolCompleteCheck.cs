using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// A tool bar step: whether its tool can be touched now, whether it is clicked rather than dragged, and
// whether the step is complete (SetToolDone sends it OnComplete).
public class UIToolCompleteCheck : MonoBehaviour, IPointerClickHandler
{
    public bool clickTool;
    public bool touchEnable = true;
    public GameObject doneMark;
    public UnityEvent onClick = new UnityEvent();

    public bool Complete { get; private set; }

    public void SetTouchEnable(bool enable)
    {
        touchEnable = enable;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickTool && touchEnable && !Complete)
            onClick.Invoke();
    }

    void OnComplete()
    {
        Complete = true;
        if (doneMark)
            doneMark.SetActive(true);
    }
}
