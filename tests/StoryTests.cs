/*
 * Checks story timing, skipping and the finale under simulated time. Each story is given its lines
 * as time, armature and animation values, and the tests record the animations the story reports
 * and count its end events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The stories the levels open and close with, and the finale.
public class StoryTests : GameTest
{
    [Fact]
    public void AStoryPlaysItsLinesInTimeOrderAndEndsOnce()
    {
        // Registers two voice clips as resources; each is 441000 samples at 44100 Hz, so 10
        // seconds long.
        foreach (var sound in new[] { "Vo/0", "Vo/3" }) StandIn.AddResource("Sounds/" + sound, AudioClip.Create(sound, 441000, 1, 44100, false));
        var story = Story<Level2.LevelFinishStory>("Finish", null, 1f, "Girl", "39", 0.5f, "Boy", "41");
        story._armatures.Add(Arm("Girl", null));
        story._armatures.Add(Arm("Boy", null));
        story.heartParticle = Go<ParticleSystem>("Hearts");
        story.flowerParticle = Go<ParticleSystem>("Flowers");
        var played = new List<string>();
        int ends = 0;
        story.OnPlayAnimationCallBack += (armature, anim) => played.Add(armature.name + " " + anim);
        story.OnStoryEnd += () => ends++;
        StandIn.Step();

        story.StartStory();
        StandIn.Run(0.9f);
        // The Boy line set for 0.5s plays before the Girl line set for 1s, even though the Girl
        // line is listed first, so by 0.9s only Boy's has played.
        Assert.Equal(new[] { "Boy 41" }, played);
        Assert.True(story.heartParticle.isPlaying);
        Assert.False(story.flowerParticle.isPlaying);
        StandIn.Run(0.5f);
        Assert.Equal(new[] { "Boy 41", "Girl 39" }, played);
        Assert.True(story.flowerParticle.isPlaying);
        // Both lines have played but the story has not ended yet; it ends exactly once by 2.9s.
        Assert.Equal(0, ends);
        StandIn.Run(1.5f);
        Assert.Equal(1, ends);
        var sounds = AudioManager.Instance.GetComponentsInChildren<AudioSource>().Select(s => s.clip.name);
        // The audio sources under the audio manager must hold the voice clips in this order.
        Assert.Equal(new[] { "Vo/3", "Vo/0" }, sounds);
    }

    [Fact]
    public void ATapSkipsToTheNextLineAndSkipAllEndsTheStory()
    {
        var story = Story<Level1.LevelStartStory>("Start", null, 5f, "Boy", "1hello", 9f, "Boy", "2bye");
        story._armatures.Add(Arm("Boy", null));
        At(Go("Tap", story.transform, typeof(BoxCollider2D), typeof(SpriteTouch)), 3, 0);
        var played = new List<string>();
        int ends = 0;
        story.OnPlayAnimationCallBack += (armature, anim) => played.Add(anim);
        story.OnStoryEnd += () => ends++;
        StandIn.Step();

        story.StartStory();
        StandIn.Run(0.5f);
        // The tap on the collider placed at (3,0) plays the first line at 0.5s, well before its 5s
        // time.
        Tap(new Vector3(3, 0, 0));
        Assert.Equal(new[] { "1hello" }, played);
        story.SkipAll();
        // After SkipAll, 10 more seconds pass the 9s line, yet it never plays; the end fires once
        // and the story object is destroyed.
        StandIn.Run(10f);
        Assert.Equal(new[] { "1hello" }, played);
        Assert.Equal(1, ends);
        Assert.False(story);
    }

    [Fact]
    public void TheFinalePlaysItsStoryAndSummaryThenGoesBackToTheMap()
    {
        bool map = false;
        StandIn.AddScene("MapPage", () => map = true);
        LockPopup();
        var page = Go<Level6.FinishPageManager>("FinishPageManager");
        LevelUI<FinishUIController>(0);
        var view = Go<FinishGameViewController>("GameView");
        view.story = Story<Level6.LevelStartStory>("Story", view.transform, 0f, "Magic", "115");
        var magic = Go<Spine.Unity.SkeletonAnimation>("Magic", view.story.transform);
        var summary = view.nextSummary = Go<SummaryDisplayUI>("Summary", view.transform);
        summary.skipButton = Go<UITouchScale>("Skip", summary.transform);
        summary.gameObject.SetActive(false);
        StandIn.Run(0.1f);
        // The magic animation is held at time scale 0 until the finale starts.
        Assert.Equal(0, magic.timeScale);

        page.StartFinish();
        StandIn.Run(1f);
        Assert.Equal(1, magic.timeScale);
        Assert.False(view.story);
        Assert.True(summary.gameObject.activeSelf);
        Click(summary.skipButton);
        StandIn.Run(1.5f);
        // Skip sends the game back to the map within 1.5s, and the completed count reads 1 after a
        // further 5s.
        Assert.True(map);
        StandIn.Run(5f);
        Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
    }
}
