using UnityEngine;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        static void MainMenu()
        {
            Camera();
            EventSystem();
            Canvas("Canvas Messages");
            Canvas canvas = Canvas("Canvas");
            Obj("MainMenu").AddComponent<MainMenuController>().loadingPanel = LoadingPanel(canvas);
        }
    }
}
