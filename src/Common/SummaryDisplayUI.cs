using System;
using System.Collections;
using UnityEngine;

// The finale's summary: shows for its time, then OnFinished; its skip button ends it with OnSkiped instead.
public class SummaryDisplayUI : MonoBehaviour
{
    public float showTime = 5f;
    public UITouchScale skipButton;

    public event Action OnFinished;
    public event Action OnSkiped;

    bool m_Done;

    void Awake()
    {
        skipButton.onTouchClick.AddListener(() =>
        {
            if (End() && OnSkiped != null)
                OnSkiped();
        });
    }

    public void Show()
    {
        StartCoroutine(Play());
    }

    IEnumerator Play()
    {
        yield return new WaitForSeconds(showTime);
        if (End() && OnFinished != null)
            OnFinished();
    }

    bool End()
    {
        bool first = !m_Done;
        m_Done = true;
        return first;
    }
}
