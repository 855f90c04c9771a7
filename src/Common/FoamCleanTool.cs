using Bone2D;
using UnityEngine;
using UnityEngine.Events;

// Each hover washes the foam off the current target (its Slot fades by step, then is hidden); when all are
// clean, onCleanComplete.
public class FoamCleanTool : CollisionTriggerTool
{
    public float step = 0.05f;
    public UnityEvent onCleanComplete = new UnityEvent();

    protected override void OnHover()
    {
        base.OnHover();
        Slot foam = currentCollider.GetComponentInParent<Slot>();
        Color color = foam.color;
        color.a = Mathf.Max(0f, color.a - step);
        foam.color = color;
        if (color.a <= 0f)
        {
            foam.displayIndex = -1;
            RemoveCurrentCollider(onCleanComplete.Invoke);
        }
    }
}
