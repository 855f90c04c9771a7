/*
 * Runs a story from the SoundTimeLinePlayer's entries, sorted by time. StartDialogue advances its
 * own clock by frame time, and when an entry's time is reached it plays that entry's sound and
 * animation. The story ends on SkipAll, or once every entry has started and the last one's
 * animation counts as done. OnStoryFinish raises OnStoryEnd at most once. StartStory only reads
 * the data; the entries play only while StartDialogue runs as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using Spine.Unity;
using UnityEngine;

// Base of the level stories: plays the SoundTimeLinePlayer's entries in time order, then OnStoryEnd.
// A tap on a SpriteTouch of the story skips to the next line.
public class LevelStoryBase : MonoBehaviour
{
    public List<Armature> _armatures = new List<Armature>();

    protected SkeletonAnimation mainSkAnimation;

    public event Action OnStoryEnd;
    public event Action<Armature, string> OnPlayAnimationCallBack;

    List<SoundTimeLinePlayer.TimeLineData> m_TimeLine = new List<SoundTimeLinePlayer.TimeLineData>();
    int m_Next;
    float m_StoryTime;
    bool m_LastDone, m_Finished;

    protected virtual void Awake()
    {
        mainSkAnimation = GetComponentInChildren<SkeletonAnimation>(true);
    }

    protected virtual void Start()
    {
        foreach (SpriteTouch touch in GetComponentsInChildren<SpriteTouch>(true))
        {
            SpriteTouch t = touch;
            t.onDown.AddListener(() => OnInteraction(t));
        }
    }

    public virtual void StartStory()
    {
        ReadData();
    }

    protected virtual void ReadData()
    {
        // OrderBy is stable, so entries with equal times keep their order in the list.
        m_TimeLine = GetComponent<SoundTimeLinePlayer>().timeLine.OrderBy(d => d.time).ToList();
        m_Next = 0;
        m_StoryTime = 0;
        // An empty timeline counts as done from the start.
        m_LastDone = m_TimeLine.Count == 0;
    }

    protected virtual void OnInteraction(SpriteTouch touch)
    {
        Skip();
    }

    protected virtual IEnumerator StartDialogue()
    {
        while (m_Next < m_TimeLine.Count && !m_Finished)
        {
            SoundTimeLinePlayer.TimeLineData data = m_TimeLine[m_Next];
            // The loop yields only while waiting, so several entries due at the same moment all
            // play in one frame.
            if (m_StoryTime < data.time)
            {
                m_StoryTime += Time.deltaTime;
                yield return null;
                continue;
            }
            m_Next++;
            if (!string.IsNullOrEmpty(data.sound))
                AudioManager.Instance.PlaySoundEffect(data.sound);
            CheckRoleAnimation(data);
        }
        while (!m_LastDone && !m_Finished)
            yield return null;
        OnStoryFinish();
    }

    // Plays the entry's animation on its role and tells OnPlayAnimationCallBack; the story may end once the
    // last entry's animation has played.
    protected virtual void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
    {
        // m_Next has already been advanced, so this is true only for the final entry.
        bool last = m_Next >= m_TimeLine.Count;
        Armature armature = _armatures.Find(a => a && a.name == data.role);
        if (armature)
        {
            // Completion marks the end only for the last entry, and |= keeps an earlier true.
            armature.PlayAnimation(data.animation, () => m_LastDone |= last);
            if (data.loop)
                m_LastDone |= last;
        }
        else
        {
            // An entry whose role matches no armature goes to the Spine skeleton, if there is one,
            // and counts as done at once.
            if (mainSkAnimation)
            {
                mainSkAnimation.timeScale = 1;
                mainSkAnimation.state.SetAnimation(0, data.animation, data.loop);
            }
            m_LastDone |= last;
        }
        if (OnPlayAnimationCallBack != null)
            OnPlayAnimationCallBack(armature, data.animation);
    }

    // To the next line now; after the last one, to the end.
    public virtual void Skip()
    {
        // This jumps the clock to the next entry's time, so that entry plays on the next loop
        // pass.
        if (m_Next < m_TimeLine.Count)
            m_StoryTime = m_TimeLine[m_Next].time;
        else
            m_LastDone = true;
    }

    public virtual void SkipAll()
    {
        OnStoryFinish();
    }

    protected virtual void OnStoryFinish()
    {
        // This guard keeps OnStoryEnd from being raised twice, for example when SkipAll comes
        // during the dialogue.
        if (m_Finished)
            return;
        m_Finished = true;
        if (OnStoryEnd != null)
            OnStoryEnd();
    }

    protected IEnumerator DelayCall(float delay, Action callBack)
    {
        return BaseView.Delay(delay, callBack);
    }
}
