/*
 * Level3 game UI controller whose Awake adds nothing to the base Awake.
 */
using Spine.Unity;
using UnityEngine;

namespace Level3
{
    /// <summary>
    /// 游戏界面控制器
    /// </summary>
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
