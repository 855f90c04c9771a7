using System;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;

// The paper plane: a tap on the paper first (OnPlaneTouchDone), then, once decorated, the folds tapped in order.
public class MakePlaneGame : MonoBehaviour
{
    public Armature mainArmature;
    public SpriteTouch planeTouch;
    public List<SpriteTouch> foldSteps = new List<SpriteTouch>();

    public event Action OnPlaneTouchDone;
    public event Action OnGameDone;

    public void StartGame()
    {
        planeTouch.onClick.AddListener(() =>
        {
            planeTouch.enabled = false;
            if (OnPlaneTouchDone != null)
                OnPlaneTouchDone();
        });
    }

    public void StartMakePlane()
    {
        MakeLemonJuiceGame.PlayStepsInOrder(foldSteps, mainArmature, () =>
        {
            if (OnGameDone != null)
                OnGameDone();
        });
    }
}
