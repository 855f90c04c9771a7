/*
 * Plays the level's closing story. StartStory waits 0.2 s before starting the dialogue, and once
 * the story finishes the object destroys itself after the base handling.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Level1
{
//剧情类，实例化后请选代调用StartStory方法，然后在OnStoryEnd事件结束后继续下一步动作
public class LevelFinishStory : LevelStoryBase
{
	protected override void Start()
	{
		base.Start();



	}

	public override void StartStory()
	{
		base.StartStory();
		// StartAnimation leads straight to StartDialogue, so this delay is the only step between
		// base.StartStory and the dialogue.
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


	void StartAnimation()
	{
		ShowArmature();
	}

	void ShowArmature()
	{
		//开始对话
		StartCoroutine(StartDialogue());
	}

	protected override IEnumerator StartDialogue()
	{
		return base.StartDialogue();
	}
	protected override void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
	{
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
		// Destroy follows base.OnStoryFinish, so the base finishing logic runs before the object
		// is removed.
		Destroy(gameObject);
	}
}

}
