/*
 * Finish-scene UI controller that adds only the base BaseGameUIController setup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Level6;

public class FinishUIController : BaseGameUIController
{
    protected override void Awake()
    {
        base.Awake();
    }

}
