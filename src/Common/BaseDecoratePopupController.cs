/*
 * Decorates a BaseDecorateItem from icon bars. Awake ties every ToolIconButton under each bar to a
 * SendMessage call, with the method name built from the bar's name. The handlers set the item's
 * pattern or base colour, or add a draggable sticker, and each one marks the popup as changed. The
 * popup opens only after the page's game view has preloaded, and then it initialises the paint
 * canvas. On closing, it reports back to the game view only if a change was made.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Decorating an item: each bar <Choice>Icons of iconsParent sends OnChange<Choice>(icon) (Pattern, Color,
// Sticker); closed after a choice, it sends On<popup name without Popup>Done(this) to the game view.
public class BaseDecoratePopupController : BasePopUp
{
    public BaseDecorateItem baseDecorateItem;
    public RectTransform iconsParent;
    public UITouchScale closeButton;

    bool m_Decorated;

    void Awake()
    {
        foreach (RectTransform bar in iconsParent)
        {
            // The last five characters of the bar name are cut off, so PatternIcons gives
            // OnChangePattern; a bar name shorter than five characters makes Substring throw.
            string methodName = "OnChange" + bar.name.Substring(0, bar.name.Length - 5);
            foreach (ToolIconButton icon in bar.GetComponentsInChildren<ToolIconButton>(true))
            {
                // Each icon's object is captured in its own variable, so each listener sends the
                // icon it belongs to.
                GameObject iconObject = icon.gameObject;
                // SendMessage here requires a receiver, so each bar's name must match one of the
                // OnChange handlers.
                icon.onClickEvent.AddListener(() => gameObject.SendMessage(methodName, iconObject));
            }
        }
        closeButton.onTouchClick.AddListener(Close);
    }

    void OnChangePattern(GameObject icon)
    {
        // The icon's sibling index picks the slot's frame, so the icon order in the bar must match
        // the order of the slot's frames.
        baseDecorateItem.patternSlot.displayIndex = icon.GetIndexInParent();
        baseDecorateItem.pattern.sprite = icon.GetComponent<Image>().sprite;
        m_Decorated = true;
    }

    void OnChangeColor(GameObject icon)
    {
        baseDecorateItem.colorSlot.displayIndex = icon.GetIndexInParent();
        baseDecorateItem.baseDisplay.sprite = icon.GetComponent<Image>().sprite;
        m_Decorated = true;
    }

    // A sticker the player can move about on the item.
    void OnChangeSticker(GameObject icon)
    {
        GameObject sticker = new GameObject("Sticker");
        sticker.transform.SetParent(baseDecorateItem.stickerContainer, false);
        sticker.AddComponent<SpriteRenderer>().sprite = icon.GetComponent<Image>().sprite;
        sticker.AddComponent<BoxCollider2D>();
        // When a drag ends, the sticker's own current position is passed to
        // EndDragAndBackPosition.
        sticker.AddComponent<SpriteDrag>().OnEndDragAction += drag => drag.EndDragAndBackPosition(drag.transform.position);
        m_Decorated = true;
    }

    protected override IEnumerator Start()
    {
        // This is set before base.Start runs, so the opening waits until the game view reports
        // isLoaded.
        checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        baseDecorateItem.mainPaint.Init();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (m_Decorated)
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + name.Replace("Popup", "") + "Done", this);
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(iconsParent);
    }
}
