using System;
using System.Collections;
using UnityEngine;

// The "ad coming" overlay put up before a full-screen ad.
public class AdsLoadingLayer : MonoBehaviour
{
    public enum AdsLoadingStudio { }

    private Action m_onShow;
    private float m_seconds;

    // Shows the overlay for that many seconds, then removes it and calls show.
    public static void ShowAdsBlock(Action show, float seconds, AdsLoadingStudio studio)
    {
        GameObject layer = new GameObject("AdsLoadingLayer");
        DontDestroyOnLoad(layer);
        AdsLoadingLayer loading = layer.AddComponent<AdsLoadingLayer>();
        loading.m_onShow = show;
        loading.m_seconds = seconds;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(m_seconds);
        Destroy(gameObject);
        if (m_onShow != null)
        {
            m_onShow();
        }
    }
}
