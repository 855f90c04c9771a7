/*
 * Level 1's game UI controller, which adds nothing to BaseGameUIController beyond calling its
 * Awake.
 */
using UnityEngine;
using Level1;

namespace Level1
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }

    }
}
