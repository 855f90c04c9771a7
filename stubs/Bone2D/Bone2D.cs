// Stand-in for Bone2D, the 2D skeletal animation player the game's characters are drawn with: nothing is drawn;
// an armature plays named animations that each last one second of animation time, and slots are plain values.
using System;
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        [NonSerialized] double m_Clock = 1;
        [NonSerialized] Action m_OnComplete;

        public Animator animator { get; } = new Animator();
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public string sortingLayerName { get; set; }

        public void PlayAnimation(string animName, Action onComplete = null, float crossFade = 0f)
        {
            animator.Play(animName);
            m_Clock = 0;
            m_OnComplete = onComplete;
        }

        public void PlayAnimation(string animName, float crossFade) { PlayAnimation(animName, null, crossFade); }

        void Update()
        {
            if (m_Clock >= 1) return;
            m_Clock += Time.deltaTime * animator.speed;
            if (m_Clock + 1e-6 < 1) return;
            m_Clock = 1;
            var done = m_OnComplete;
            m_OnComplete = null;
            if (done != null) done();
        }
    }

    public class Slot : MonoBehaviour
    {
        [field: SerializeField] public int displayIndex { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }
}
