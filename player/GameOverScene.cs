using UnityEngine;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        static void GameOver()
        {
            Camera();
            EventSystem();
        }
    }
}
