/*
 * Keeps the player's progress in PlayerPrefs: a count of completed levels, and two flags stored as
 * 1. A key not yet written reads as 0, so the count starts at 0 and both flags start false.
 */
using UnityEngine;

// What the player has done and bought, kept in PlayerPrefs.
public class UnlockManager
{
    public static UnlockManager instance = new UnlockManager();

    public void SaveLvCompleteCount()
    {
        // Reads and then writes, so the first call stores 1.
        PlayerPrefs.SetInt("LvCompleteCount", GetLvCompleteCount() + 1);
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("LvCompleteCount");
    }

    public bool GetRateused()
    {
        return PlayerPrefs.GetInt("Rateused") == 1;
    }

    public void SetRateused()
    {
        PlayerPrefs.SetInt("Rateused", 1);
    }

    public bool GetPurchased()
    {
        return PlayerPrefs.GetInt("Purchased") == 1;
    }

    public void SetPurchased()
    {
        PlayerPrefs.SetInt("Purchased", 1);
    }
}
