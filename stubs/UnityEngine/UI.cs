// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, Image and Text as plain state; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; }
    }
}
