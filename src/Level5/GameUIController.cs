/*
 * Level 5 UI controller that adds nothing beyond BaseGameUIController's setup.
 */
using UnityEngine;
using Level5;

namespace Level5
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }

    }
}
