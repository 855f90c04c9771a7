using UnityEngine;

// The part of the masked sprite that shows (LineDrag uncovers it as it is dragged).
public class SpriteMask : MonoBehaviour
{
    [field: SerializeField] public Rect maskSize { get; set; }
}
