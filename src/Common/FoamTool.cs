using Bone2D;
using UnityEngine;
using UnityEngine.Events;

// Each hover raises the foam on the current target (its Slot shown, more opaque by step); a target at full
// foam is dropped, and when all are foamed, onAddComplete.
public class FoamTool : CollisionTriggerTool
{
    public float step = 0.05f;
    public UnityEvent onAddComplete = new UnityEvent();

    protected override void OnHover()
    {
        base.OnHover();
        Slot foam = currentCollider.GetComponentInParent<Slot>();
        Color color = foam.color;
        if (foam.displayIndex < 0)
        {
            foam.displayIndex = 0;
            color.a = 0;
        }
        color.a = Mathf.Min(1f, color.a + step);
        foam.color = color;
        if (color.a >= 1f)
            RemoveCurrentCollider(onAddComplete.Invoke);
    }
}
