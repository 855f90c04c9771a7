// Stand-in for the Spine runtime and spine-unity's SkeletonAnimation: nothing is drawn; the animation state
// only records the animation last set on each track.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry { }

    public class AnimationState
    {
        internal readonly Dictionary<int, string> m_Tracks = new Dictionary<int, string>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted; Spine throws for an unknown animation.
            m_Tracks[trackIndex] = animationName;
            return new TrackEntry();
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [NonSerialized] public Spine.AnimationState state = new Spine.AnimationState();
        public float timeScale = 1f;
    }
}
