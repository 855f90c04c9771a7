using UnityEngine;
using UnityEngine.UI;

// Shows one of its sprite frames in its Image.
public class DisplaySpriteFrames : MonoBehaviour
{
    public Sprite[] frames = new Sprite[0];
    [SerializeField] int m_DisplayIndex;

    public int displayIndex
    {
        get { return m_DisplayIndex; }
        set
        {
            m_DisplayIndex = value;
            GetComponent<Image>().sprite = frames[value];
        }
    }
}
