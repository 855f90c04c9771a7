/*
 * Each page registers itself as the static instance in Awake. Start then calls Init, waits a
 * frame, and removes the loading screen before OnLoadingRemoved. Finishing a level blocks touches,
 * saves the completion count, and a second later loads the scene named Level followed by the next
 * index. ShowSceneLock either unlocks at once or opens the lock popup. Once a purchase is
 * reported, it unlocks levels, page contents and open popups before running the callback.
 */
using System;
using System.Collections;
using UnityEngine;

// Base of every page (the map, the levels, the finale): starts the page once its scene is loaded, and takes the
// player to the next level when the level is done.
public class GamePageManager : MonoBehaviour
{
    public static GamePageManager gamePageInstance;

    public BaseGameUIController baseGameUIController;
    public BaseGameViewController baseGameViewController;
    public ParticleSystem quanpingsmallParticle;
    public string[] praiseSounds = new string[0];

    protected int currentLevelIndex;

    protected virtual void Awake()
    {
        // The last page to wake replaces the instance; popups and views reach their page through
        // it.
        gamePageInstance = this;
        currentLevelIndex = GetLevelIndex();
    }

    IEnumerator Start()
    {
        Init();
        // One frame passes after Init before the loading screen is removed.
        yield return null;
        PreLoadComplete();
    }

    protected virtual void Init()
    {
    }

    protected virtual void PreLoadComplete()
    {
        Loading.Remove();
        OnLoadingRemoved();
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual int GetLevelIndex()
    {
        return 0;
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    public virtual void SetLevelComplete()
    {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete()
    {
        BlockLayer.Show("BlockLayer2");

        UnlockManager.instance.SaveLvCompleteCount();

        yield return new WaitForSeconds(1f);
        // This pops the newest layer, which is BlockLayer2 unless another layer was shown during
        // the wait.
        BlockLayer.Remove();
        // For example, currentLevelIndex 2 loads Level3; the base GetLevelIndex returns 0, so a
        // page that does not override it leads to Level1.
        Loading.Create("Level" + (currentLevelIndex + 1));
    }

    // Runs onUnlocked at once when the game is purchased; else the lock popup stays until the store says paid.
    protected void ShowSceneLock(string sceneLockKey, Action onUnlocked)
    {
        if (UnlockManager.instance.GetPurchased())
        {
            onUnlocked();
            return;
        }
        Debug.Log("Scene lock: " + sceneLockKey + " waits for the purchase");
        BasePopUp.Show<SceneLockPopUp>("SceneLockPopUp").OnPurchased += () =>
        {
            // Levels and page contents are unlocked before open popups and the caller's callback
            // run.
            OnUnlockLevels();
            OnUnlockContents();
            BasePopUp.UnlockOpenPopups();
            onUnlocked();
        };
    }

    public void PlayQuanpingsmallParticleAt(Transform target)
    {
        PlayQuanpingsmallParticleAt(target.position);
    }

    public void PlayQuanpingsmallParticleAt(Vector3 position)
    {
        quanpingsmallParticle.transform.position = position;
        quanpingsmallParticle.Play();
    }

    public void PlayRandomSoundImmediately()
    {
        // The upper bound is excluded, so every index is valid; an empty list plays nothing.
        if (praiseSounds.Length > 0)
            AudioManager.Instance.PlaySoundEffect(praiseSounds[UnityEngine.Random.Range(0, praiseSounds.Length)]);
    }
}
