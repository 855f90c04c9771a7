using UnityEngine;
using UnityEngine.Events;

// A touchable world sprite (with a Collider2D): onDown on press, onClick on release over it.
public class SpriteTouch : MonoBehaviour
{
    public UnityEvent onDown = new UnityEvent();
    public UnityEvent onClick = new UnityEvent();

    void OnMouseDown()
    {
        if (enabled)
            onDown.Invoke();
    }

    void OnMouseUpAsButton()
    {
        if (enabled)
            onClick.Invoke();
    }
}
