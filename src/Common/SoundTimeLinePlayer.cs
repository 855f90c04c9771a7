using System;
using System.Collections.Generic;
using UnityEngine;

// A story's timeline, kept on the story object: at each entry's time its sound plays and its role
// (a Bone2D armature of the story, or its Spine skeleton) plays the animation.
public class SoundTimeLinePlayer : MonoBehaviour
{
    [Serializable]
    public class TimeLineData
    {
        public float time;
        public string sound;
        public string role;
        public string animation;
        public bool loop;
    }

    public List<TimeLineData> timeLine = new List<TimeLineData>();
}
