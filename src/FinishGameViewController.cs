/*
 * Plays the closing story of the finish scene, then a summary panel, and reports the game as done
 * once that panel is finished or skipped. After a 0.1 second delay the story starts. Its end event
 * opens the summary, and either summary event calls OnGameDone, which asks FinishPageManager to
 * mark the level complete.
 */
using UnityEngine;
using Level6;
using System;

public class FinishGameViewController : BaseView
{
    [Space]
    public LevelStartStory story;
    public SummaryDisplayUI nextSummary;

    private void Start()
    {

    }

    #region Common
    public void ShowStory(Action callBack)
    {
        StartCoroutine(DelayCallBack(0.1f, () =>
        {
            story.StartStory();
            story.OnStoryEnd += () =>
            {
                ShowNextSummary();
            };
        }));
    }

    private void ShowNextSummary()
    {
        nextSummary.OnFinished += () =>
        {
            OnGameDone();
        };

        nextSummary.OnSkiped += () =>
        {
            OnGameDone();
        };

        nextSummary.gameObject.SetActive(true);
        nextSummary.Show();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    private void ShowMagicParticle()
    {
        var particlePrefab = Resources.Load<Transform>("MagicParticle");
        var particleCopy = Instantiate<Transform>(particlePrefab);
        particleCopy.gameObject.SetActive(true);
    }

    public void OnGameDone()
    {
        FinishPageManager.Instance.SetLevelComplete();
    }
    #endregion
}
