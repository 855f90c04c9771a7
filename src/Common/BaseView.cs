using System;
using System.Collections;
using UnityEngine;

// Base of the pages' game views: a view preloads, then says so through OnPreloaded.
public class BaseView : MonoBehaviour
{
    public event Action OnPreloaded;

    public bool isLoaded { get; private set; }

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    IEnumerator PreLoad()
    {
        yield return null;
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete()
    {
        isLoaded = true;
        if (OnPreloaded != null)
            OnPreloaded();
    }

    protected IEnumerator DelayCallBack(float delay, Action callBack)
    {
        return Delay(delay, callBack);
    }

    // The one "wait, then call" helper behind DelayCallBack, LevelStoryBase.DelayCall and BasePopUp.DelayCallFunc.
    internal static IEnumerator Delay(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
