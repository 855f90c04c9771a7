using System;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;

// Making lemon juice: the player taps the steps in order, each playing its animation (the step's name).
public class MakeLemonJuiceGame : MonoBehaviour
{
    public Armature mainArmature;
    public List<SpriteTouch> steps = new List<SpriteTouch>();

    public event Action<MakeLemonJuiceGame> OnGameDone;

    public void StartGame()
    {
        PlayStepsInOrder(steps, mainArmature, () =>
        {
            if (OnGameDone != null)
                OnGameDone(this);
        });
    }

    // Each step answers one tap, only in its turn; after the last one's animation, done.
    internal static void PlayStepsInOrder(List<SpriteTouch> steps, Armature armature, Action done)
    {
        int next = 0;
        foreach (SpriteTouch step in steps)
        {
            SpriteTouch s = step;
            s.onClick.AddListener(() =>
            {
                if (steps.IndexOf(s) != next)
                    return;
                next++;
                AudioManager.Instance.PlaySoundEffect("button");
                armature.PlayAnimation(s.name, () =>
                {
                    if (next == steps.Count)
                        done();
                });
            });
        }
    }
}
