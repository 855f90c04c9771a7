using System.Collections.Generic;
using Bone2D;
using UnityEngine;

// Base of the levels' game views: gathers the tools of the UI's tool bar and runs the level's chain of tools.
// A tool bar slot (Tool1 ... ToolN) holds its tools; the first carries the slot's UIToolCompleteCheck.
// Hovering a tool over its target sends On<Slot><Name>Hover(tool) to the view, clicking a click tool
// On<Slot><Name>Click(tool) (the name without its "Tool" suffix).
public class BaseGameViewController : BaseView
{
    public Transform container;
    public Transform bg;
    public Armature mainArmature;
    public bool useToolInOrder;

    protected Dictionary<string, Transform> allToolsDic;
    protected List<UIToolCompleteCheck> checkTools;

    void OnEnable()
    {
        if (allToolsDic != null)
            return;

        allToolsDic = new Dictionary<string, Transform>();
        checkTools = new List<UIToolCompleteCheck>();
        foreach (Transform slot in GamePageManager.gamePageInstance.baseGameUIController.toolBar)
        {
            UIToolCompleteCheck check = slot.GetComponentInChildren<UIToolCompleteCheck>(true);
            if (check)
            {
                checkTools.Add(check);
                if (useToolInOrder)
                    check.SetTouchEnable(checkTools.Count == 1);
            }

            foreach (CollisionTriggerTool tool in slot.GetComponentsInChildren<CollisionTriggerTool>(true))
            {
                allToolsDic[tool.name] = tool.transform;
                string message = "On" + slot.name + (tool.name.EndsWith("Tool") ? tool.name.Substring(0, tool.name.Length - 4) : tool.name);
                CollisionTriggerTool t = tool;
                t.onHoverCollisionsEvt.AddListener(() => SendMessage(message + "Hover", t, SendMessageOptions.DontRequireReceiver));
                UIToolCompleteCheck toolCheck = t.GetComponent<UIToolCompleteCheck>();
                if (toolCheck)
                    toolCheck.onClick.AddListener(() => SendMessage(message + "Click", t));
            }
        }
    }

    protected virtual void SetToolDone(GameObject t)
    {
        CollisionTriggerTool tool = t.GetComponent<CollisionTriggerTool>();
        if (tool)
            tool.SetDragEnable(false);

        UnityEngine.UI.Image image = t.GetComponent<UnityEngine.UI.Image>();
        if (image)
            image.raycastTarget = false;

        StartCoroutine(DelayCallBack(0.2f, () =>
        {
            t.SendMessage("OnComplete");
            if (image)
                image.raycastTarget = true;

            int count = 0;
            foreach (UIToolCompleteCheck check in checkTools)
            {
                if (check.Complete)
                    count++;
            }

            if (checkTools.Count == count)
                OnAllToolsDone();
            else if (useToolInOrder)
                checkTools[count].SetTouchEnable(true);
        }));
    }

    protected virtual void OnAllToolsDone()
    {
        OnGameDone();
    }

    protected virtual void OnGameDone()
    {
        GamePageManager.gamePageInstance.SetLevelComplete();
    }

    protected virtual void OnDestroy()
    {
    }
}
