using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        // The menus' contents written by other issues (each compiles away until written).
        static partial void SchoolMenu(SchoolMenuController menu);                        // player/SchoolScene.cs (issue 18)
        static partial void WorkshopMenu(MenuController menu);                            // player/SchoolScene.cs (issue 18)
        static partial void UnitInfo(UnitInfoController info);                            // player/SchoolScene.cs (issue 18)
        static partial void BreedingMenu(BreedingMenuController menu);                    // player/BreedingScene.cs (issue 19)
        static partial void GlugAndResources(StartMenuController start, Transform canvas); // player/BreedingScene.cs (issue 19)

        static void MainMenu()
        {
            Camera();
            EventSystem();
            Canvas("Canvas Messages");
            Canvas canvas = Canvas("Canvas");
            Obj("MainMenu").AddComponent<MainMenuController>().loadingPanel = LoadingPanel(canvas);

            // Every menu under the canvas; only the start menu is shown when the scene opens.
            StartMenuController start = Menu<StartMenuController>("StartMenu", canvas, 0, true);
            RegionMenuController region = Menu<RegionMenuController>("RegionMenu", canvas, 1);
            LevelMenuController level = Menu<LevelMenuController>("LevelMenu", canvas, 2);
            SchoolMenuController school = Menu<SchoolMenuController>("SchoolMenu", canvas, 3);
            MenuController workshop = Menu<MenuController>("WorkshopMenu", canvas, 4);
            BreedingMenuController breeding = Menu<BreedingMenuController>("BreedingMenu", canvas, 5);
            SettingsMenuController settings = Menu<SettingsMenuController>("SettingsMenu", canvas, 6);
            UnitInfoController info = Ui("UnitInfo", canvas.transform, false).AddComponent<UnitInfoController>();

            MasterMenuController master = Obj("MasterMenu").AddComponent<MasterMenuController>();
            Set(master, "mainMenuMusicEvent", "event:/Music/MainMenu");
            Set(master, "menues", new List<MenuController> { start, region, level, school, workshop, breeding, settings });
            Set(master, "infoController", info);

            StartMenu(start, region, level, school, workshop, breeding, settings);
            Back(region, start, true);
            Back(level, start, false);
            Back(school, start, true);
            Back(workshop, start, true);
            Back(breeding, start, true);
            Back(settings, start, true);

            SchoolMenu(school);
            WorkshopMenu(workshop);
            UnitInfo(info);
            BreedingMenu(breeding);
            GlugAndResources(start, canvas.transform);
        }

        /// <summary>The start menu: conquest (menus or map), school, workshop, breeding, settings; multiplayer and graveyard shown as labels.</summary>
        static void StartMenu(StartMenuController start, RegionMenuController region, LevelMenuController level, MenuController school,
            MenuController workshop, MenuController breeding, MenuController settings)
        {
            Transform t = start.transform;
            TransitionBtn conquest = Go("ConquestBtn", t, start, level, false);
            Set(start, "conquestTransition", conquest);
            Set(start, "regionController", region);
            Set(start, "levelController", level);
            Set(start, "conquestTxt", Label("Text", conquest.transform));
            Btn("MapBtn", t, start, "OnConquestClick");
            Set(start, "multiplayerTxt", Label("Text", Btn("MultiplayerBtn", t).transform));
            Button graveyard = Btn("GraveyardBtn", t);
            Set(start, "graveyardTxt", Label("Text", graveyard.transform));
            Set(start, "graveyardBtn", graveyard.gameObject);
            Go("SchoolBtn", t, start, school);
            Go("WorkshopBtn", t, start, workshop);
            Go("BreedingBtn", t, start, breeding);
            Go("SettingsBtn", t, start, settings);
        }

        /// <summary>A menu as the scene holds it: a UI object under the canvas with its controller, and the menu music's "Menu" parameter for it.</summary>
        static T Menu<T>(string name, Canvas canvas, float music, bool active = false) where T : MenuController
        {
            T menu = Ui(name, canvas.transform, active).AddComponent<T>();
            Set(menu, "musicParameterName", "Menu");
            Set(menu, "musicParameterValue", music);
            return menu;
        }

        /// <summary>A scene button whose click runs its TransitionBtn from one menu to another.</summary>
        static TransitionBtn Go(string name, Transform parent, MenuController from, MenuController to, bool fixedDirection = true)
        {
            Button button = Btn(name, parent);
            TransitionBtn transition = button.gameObject.AddComponent<TransitionBtn>();
            Set(transition, "fixedDirection", fixedDirection);
            Set(transition, "fromGO", from);
            Set(transition, "toGO", to);
            Listen(button.onClick, transition, "Transition");
            return transition;
        }

        /// <summary>The menu's back button (Escape runs it too); a free one goes back where the menu was entered from.</summary>
        static TransitionBtn Back(MenuController menu, MenuController to, bool fixedDirection)
        {
            TransitionBtn back = Go("BackBtn", menu.transform, menu, to, fixedDirection);
            Set(menu, "backBtn", back);
            return back;
        }
    }
}
