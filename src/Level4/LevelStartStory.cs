/*
 * Plays level 4's opening story on LevelStoryBase. After the base starts the story, DelayCall with
 * 0.2 runs StartAnimation, which starts the base dialogue coroutine. The object destroys itself
 * when the story finishes, and every other override just calls the base.
 */
using UnityEngine;
using System.Collections;

namespace Level4
{
	public class LevelStartStory : LevelStoryBase
	{
		protected override void Start ()
		{
			base.Start ();
		}

		public override void StartStory ()
		{
			base.StartStory ();
			StartCoroutine (DelayCall (0.2f, StartAnimation));
		}

		protected override void ReadData ()
		{
			base.ReadData ();
		}

		protected override void OnInteraction (SpriteTouch touch)
		{
			base.OnInteraction (touch);
		}

		void StartAnimation ()
		{
			ShowArmature ();
		}

		void ShowArmature ()
		{
			StartCoroutine (StartDialogue ());
		}

		protected override IEnumerator StartDialogue ()
		{
			return base.StartDialogue ();
		}

		protected override void CheckRoleAnimation (SoundTimeLinePlayer.TimeLineData data)
		{
			base.CheckRoleAnimation (data);

		}

		public override void Skip ()
		{
			base.Skip ();
		}

		public override void SkipAll ()
		{
			base.SkipAll ();
		}

		protected override void OnStoryFinish ()
		{
			base.OnStoryFinish ();
			// Runs after base.OnStoryFinish, so the base's finishing steps complete before the
			// object is removed.
			Destroy (gameObject);
		}
	}
}
