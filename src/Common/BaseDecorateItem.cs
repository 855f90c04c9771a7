using Bone2D;
using UnityEngine;

// Something the player decorates: its painted canvas, pattern, base colour, and stickers.
public class BaseDecorateItem : MonoBehaviour
{
    public RenderTexturePainter mainPaint;
    public SpriteRenderer pattern;
    public SpriteRenderer baseDisplay;
    public Slot patternSlot;
    public Slot colorSlot;
    public Transform stickerContainer;
}
