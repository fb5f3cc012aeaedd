using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        /// <summary>The end of the game: thanks, the survey and web-page links, and the background button back to the
        /// main menu, made clickable when the screen's animation ends.</summary>
        static void GameOver()
        {
            Camera();
            EventSystem();
            Canvas canvas = Canvas("Canvas");
            GameObject screen = Ui("GameOver", canvas.transform);
            GameOverController controller = screen.AddComponent<GameOverController>();
            Animator animator = screen.AddComponent<Animator>();
            animator.events.Add(new AnimatorEvent { trigger = "Entry", time = 2f, function = "OnAnimationFinished" });

            Button background = Btn("BackgroundBtn", screen.transform, controller, "GoToMainMenu");
            background.interactable = false;
            Set(controller, "backgroundBtn", background);
            Set(controller, "descriptionTxt", Label("Description", screen.transform));
            Set(controller, "surveyBtnTxt", Label("Text", Btn("SurveyBtn", screen.transform, controller, "GoToSurvey").transform));
            Btn("WebBtn", screen.transform, controller, "GoToNotSoDeadPage");
        }
    }
}
