/*
 * Instantiates the CountDownClock prefab; StartAnimation turns the hand one full turn clockwise
 * over seconds, then raises OnCountDown with this clock.
 */
using System;
using DG.Tweening;
using UnityEngine;

// A clock whose hand turns for its seconds, then says so.
public class CountDownClock : MonoBehaviour
{
    public float seconds = 3f;
    public Transform hand;

    public event Action<CountDownClock> OnCountDown;

    public static CountDownClock Show()
    {
        return Instantiate(Resources.Load<GameObject>("CountDownClock")).GetComponent<CountDownClock>();
    }

    public void StartAnimation()
    {
        // SetRelative adds -360 degrees to the current angle, so the hand ends where it began.
        hand.DOLocalRotate(new Vector3(0, 0, -360), seconds).SetRelative(true).OnComplete(() =>
        {
            if (OnCountDown != null)
                OnCountDown(this);
        });
    }
}
