using UnityEngine;

// Per-object data the tool steps keep on their targets.
public class HandleTarget : MonoBehaviour
{
    public int userInteger;
    public float userFloat;
    public bool userBool;
}
