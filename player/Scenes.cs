/*
 * Registers each scene builder under the scene name it answers to and builds the two splash
 * scenes. Splash gets a camera, an event system, the touch-to-start label and a Splash object
 * whose Animator fires two named events after the Entry trigger, plus the logo object with its
 * music event. Proto splash has no event system; its Protosplash gets a prompt and a loading panel
 * that starts hidden. The LevelSelector builder is in the other part of this partial class.
 */
using Spriter2UnityDX;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    /// <summary>The builders of the scenes the game loads: only what the scenes' jobs touch.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The names must match exactly the strings that scenes are loaded with, including the
        /// space in "Proto splash".
        /// </summary>
        public static void Register()
        {
            EngineDriver.RegisterScene("Splash", Splash);
            EngineDriver.RegisterScene("Proto splash", ProtoSplash);
            EngineDriver.RegisterScene("MainMenu", MainMenu);
            EngineDriver.RegisterScene("LevelSelector", LevelSelector);
            EngineDriver.RegisterScene("Game", Game);
            EngineDriver.RegisterScene("GameOver", GameOver);
        }

        static void Splash()
        {
            Camera();
            EventSystem();
            Canvas canvas = Canvas("Canvas");
            Text touch = Label("TouchToStart", canvas.transform, "TOUCH TO START");

            GameObject splash = Obj("Splash");
            splash.AddComponent<EntityRenderer>().enabled = false;
            Animator animator = splash.AddComponent<Animator>();
            // Both events hang off the Entry trigger and are called by name: OnBackgroundFinished
            // at 1 s and OnSplashFinished at 2.5 s.
            animator.events.Add(new AnimatorEvent { trigger = "Entry", time = 1f, function = "OnBackgroundFinished" });
            animator.events.Add(new AnimatorEvent { trigger = "Entry", time = 2.5f, function = "OnSplashFinished" });
            Splash script = splash.AddComponent<global::Splash>();
            script.touchToStartTxt = touch;
            script.logoStartWaitingTime = 0.5f;

            Set(Obj("DalvoBexLogo").AddComponent<DalvoBexLogo>(), "logoMusicEvent", "event:/Music/Logo");
        }

        static void ProtoSplash()
        {
            Camera();
            Canvas canvas = Canvas("Canvas");
            Label("PressAnyKey", canvas.transform, "PRESS ANY KEY");
            Obj("Protosplash").AddComponent<Protosplash>().loadingPanel = LoadingPanel(canvas);
        }

        /// <summary>The scene's own loading panel, hidden until a level loads.</summary>
        static GameObject LoadingPanel(Canvas canvas)
        {
            GameObject loading = Ui("LoadingPanel", canvas.transform, false);
            Label("LoadingText", loading.transform, "Loading...");
            return loading;
        }
    }
}
