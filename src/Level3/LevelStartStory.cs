/*
 * Plays the level's opening story on top of LevelStoryBase. On Awake it sets Spine animation "45"
 * on track 0 without looping and freezes it at time scale 0. Other overrides forward to the base,
 * the dialogue starts 0.2s after StartStory, and the object destroys itself when the story
 * finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace Level3
{
    public class LevelStartStory : LevelStoryBase
    {
        protected override void Awake(){
            base.Awake();

            // Set in Awake, before any Start runs, so the character is already posed and held
            // still when the scene first shows.
            mainSkAnimation.state.SetAnimation (0, "45", false);
            mainSkAnimation.timeScale = 0;
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();

            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }

        protected override void ReadData()
        {
            base.ReadData();
        }

        protected override void OnInteraction(SpriteTouch touch)
        {
            base.OnInteraction(touch);
        }

        private void StartAnimation(){
            ShowArmature();
        }

        private void ShowArmature(){
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
            return base.StartDialogue();
        }

        protected override void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data){
            base.CheckRoleAnimation(data);
        }

        public override void Skip()
        {
            base.Skip();
        }

        public override void SkipAll()
        {
            base.SkipAll();
        }

        protected override void OnStoryFinish()
        {
            base.OnStoryFinish();
            Destroy(gameObject);
        }
    }
}
