/*
 * Level 2 UI controller that only forwards Awake to its base.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Level2
{
	public class GameUIController : BaseGameUIController
	{
        protected override void Awake()
        {
            base.Awake();
        }
	}

}
