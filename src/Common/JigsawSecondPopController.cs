/*
 * Gathers the pieces under the container in Awake, and places a piece whenever it hovers a target.
 * Placing stops dragging, plays a sound and tweens the piece onto the target over 0.2 seconds.
 * When the number of finished tweens reaches the number of pieces, it raises OnFinished and
 * closes. Only a finished puzzle reports back to the game view.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

// A jigsaw: each piece (a CollisionTriggerTool) snaps onto its own target; with all placed it raises
// OnFinished and closes, sending On<popup name without Popup>Done(this) to the game view.
public class JigsawSecondPopController : BasePopUp
{
    public event Action OnFinished;

    CollisionTriggerTool[] m_Pieces;
    int m_Placed;
    bool m_Finished;

    void Awake()
    {
        // Without includeInactive, only pieces that are active in Awake are gathered and counted.
        m_Pieces = container.GetComponentsInChildren<CollisionTriggerTool>();
        foreach (CollisionTriggerTool piece in m_Pieces)
        {
            CollisionTriggerTool p = piece;
            p.onHoverCollisionsEvt.AddListener(() => Place(p));
        }
    }

    void Place(CollisionTriggerTool piece)
    {
        piece.SetDragEnable(false);
        AudioManager.Instance.PlaySoundEffect("place");
        // The target position is read here, before RemoveCurrentCollider runs below.
        piece.transform.DOMove(piece.currentCollider.transform.position, 0.2f).OnComplete(() =>
        {
            // For example, with 4 pieces, the fourth finished tween brings the count to 4 and
            // completes the puzzle.
            if (++m_Placed < m_Pieces.Length)
                return;
            m_Finished = true;
            if (OnFinished != null)
                OnFinished();
            Close();
        });
        piece.RemoveCurrentCollider(null, true);
    }

    protected override IEnumerator Start()
    {
        checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;
        return base.Start();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (m_Finished)
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + name.Replace("Popup", "") + "Done", this);
    }

    protected override void OnUnlockContents()
    {
    }
}
