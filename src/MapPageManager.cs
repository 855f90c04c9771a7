/*
 * Awake only publishes the singleton, and Init initializes the view and UI controllers. Once
 * loading is removed, both controllers play their show coroutines and a rate popup may appear.
 */
using UnityEngine;
using DG.Tweening;

public class MapPageManager : GamePageManager
{
    public static MapPageManager Instance;

    [Space]
    public MapPageViewController viewController;
    public MapUIController uiController;

    protected override void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
        uiController.Init();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnLoadingRemoved()
    {
        viewController.StartCoroutine(viewController.ShowAnim());
        uiController.StartCoroutine(uiController.ShowUI());

        int lvComleteCount = UnlockManager.instance.GetLvCompleteCount();
        // Shows when the completed-level count is a positive multiple of 3 and rating is unused: 3
        // or 6 shows it, while 0 or 4 does not.
        if(lvComleteCount > 0 && lvComleteCount % 3 == 0 && !UnlockManager.instance.GetRateused())
        {
            BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
        }
    }
}
