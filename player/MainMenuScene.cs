using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the main menu scene. The messages canvas must exist before SchoolMenu and
        /// UnitInfo run, because the school popup finds it by name. Every menu object must also
        /// exist before the wiring below, which links the menus to each other.
        /// </summary>
        static void MainMenu()
        {
            Camera();
            EventSystem();
            // This is made first and under this exact name, because SchoolPopup looks it up with
            // GameObject.Find("Canvas Messages").
            Canvas("Canvas Messages");
            Canvas canvas = Canvas("Canvas");
            GameObject loading = LoadingPanel(canvas);

            // Every menu under the canvas; only the start menu is shown when the scene opens. The start menu also holds the
            // older main menu, MainMenuController (it loads the saves first; Escape there quits) with its list of every level.
            GameObject startMenu = Ui("StartMenu", canvas.transform);
            startMenu.AddComponent<MainMenuController>().loadingPanel = loading;
            // The start menu stays visible and takes music value 0. Each other menu starts hidden
            // and takes the next value, 1 to 6.
            StartMenuController start = Music(startMenu.AddComponent<StartMenuController>(), 0);
            RegionMenuController region = Menu<RegionMenuController>("RegionMenu", canvas, 1);
            LevelMenuController level = Menu<LevelMenuController>("LevelMenu", canvas, 2);
            SchoolMenuController school = Menu<SchoolMenuController>("SchoolMenu", canvas, 3);
            MenuController workshop = Menu<MenuController>("WorkshopMenu", canvas, 4);
            BreedingMenuController breeding = Menu<BreedingMenuController>("BreedingMenu", canvas, 5);
            SettingsMenuController settings = Menu<SettingsMenuController>("SettingsMenu", canvas, 6);
            // Hidden and kept out of the master's menu list, since it opens as a popup over the
            // menus.
            UnitInfoController info = Ui("UnitInfo", canvas.transform, false).AddComponent<UnitInfoController>();

            MasterMenuController master = Obj("MasterMenu").AddComponent<MasterMenuController>();
            Set(master, "mainMenuMusicEvent", "event:/Music/MainMenu");
            Set(master, "menues", new List<MenuController> { start, region, level, school, workshop, breeding, settings });
            Set(master, "infoController", info);

            // The conquest transition is returned so the level menu can reuse it as its start menu
            // transition.
            TransitionBtn conquest = StartMenu(start, region, level, school, workshop, breeding, settings);
            RegionMenu(region, level);
            LevelMenu(level, region, conquest);
            SettingsMenu(settings);
            Back(region, start, true);
            // Only the level menu's back button is free, so it returns to whichever menu opened it
            // rather than always to the start menu.
            Back(level, start, false);
            Back(school, start, true);
            Back(workshop, start, true);
            Back(breeding, start, true);
            Back(settings, start, true);

            SchoolMenu(school);
            WorkshopMenu(workshop);
            // Must run after SchoolMenu. It finds "SchoolMenu" as a sibling under the canvas and
            // shares that menu's popup.
            UnitInfo(info);
            BreedingMenu(breeding);
            GlugAndResources(start, canvas.transform);
        }

        /// <summary>The start menu: conquest (menus or map), school, workshop, breeding, settings, multiplayer and graveyard labels,
        /// and the older main menu's list of every level (MainMenuController.GoToLevel).</summary>
        static TransitionBtn StartMenu(StartMenuController start, RegionMenuController region, LevelMenuController level, MenuController school,
            MenuController workshop, MenuController breeding, MenuController settings)
        {
            Transform t = start.transform;
            // This one has a free direction, unlike the other start menu buttons. The controller
            // also gets the region and level menus to choose between.
            TransitionBtn conquest = Go("ConquestBtn", t, start, level, false);
            Set(start, "conquestTransition", conquest);
            Set(start, "regionController", region);
            Set(start, "levelController", level);
            Set(start, "conquestTxt", Label("Text", conquest.transform));
            // Wired to OnConquestClick instead of a transition, so the controller decides what
            // opens.
            Btn("MapBtn", t, start, "OnConquestClick");
            Set(start, "multiplayerTxt", Label("Text", Btn("MultiplayerBtn", t).transform));
            Button graveyard = Btn("GraveyardBtn", t);
            Set(start, "graveyardTxt", Label("Text", graveyard.transform));
            Set(start, "graveyardBtn", graveyard.gameObject);
            Go("SchoolBtn", t, start, school);
            Go("WorkshopBtn", t, start, workshop);
            Go("BreedingBtn", t, start, breeding);
            Go("SettingsBtn", t, start, settings);

            // The container is the object itself, so level buttons are made as its direct
            // children.
            LevelSelectionController allLevels = Ui("AllLevels", t).AddComponent<LevelSelectionController>();
            allLevels.btnsContainer = allLevels.transform;
            allLevels.levelBtnPrefab = Resources.Load<LevelStarter>("Prefabs/MainMenu/LevelBtn");
            return conquest;
        }

        /// <summary>The region menu: a tile per region (locked / incomplete / completed) whose button picks it, and the way on to the level menu.</summary>
        static void RegionMenu(RegionMenuController region, LevelMenuController level)
        {
            // This sits on the region menu itself, with no button click. The controller runs it
            // through its transitionBtn field.
            TransitionBtn toLevels = region.gameObject.AddComponent<TransitionBtn>();
            Set(toLevels, "fromGO", region);
            Set(toLevels, "toGO", level);
            Set(region, "transitionBtn", toLevels);
            foreach (KeyRegionName key in new[] { KeyRegionName.GUERRILLA, KeyRegionName.ROBOTS, KeyRegionName.CLANS })
            {
                // The button passes the enum name to SelectRegion, for example "ROBOTS" on the
                // object "ROBOTSBtn".
                Button tile = Btn(key + "Btn", region.transform, region, "SelectRegion", key.ToString());
                RegionController controller = tile.gameObject.AddComponent<RegionController>();
                Set(controller, "keyRegionName", key);
                GameObject incomplete = Ui("Incomplete", tile.transform);
                Set(controller, "incompleteRegionNameTxt", Label("RegionName", incomplete.transform));
                Set(controller, "incompleteGO", incomplete);
                Set(controller, "completeLabelTxt", Label("CompleteLabel", incomplete.transform));
                Set(controller, "levelsCompletedTxt", Label("LevelsCompleted", incomplete.transform));
                Image stars = Img("Completed", tile.transform, "RegionStars");
                Set(controller, "completedGO", stars.gameObject);
                Set(controller, "completedBackgroundImg", stars);
                Set(controller, "completeregionNameTxt", Label("RegionName", stars.transform));
                Set(controller, "starsCompletedTxt", Label("StarsCompleted", stars.transform));
                // Hidden at first; the controller decides which of locked, incomplete and
                // completed shows.
                Set(controller, "lockedGO", Img("Locked", tile.transform, "RegionLocked", false).gameObject);
                Set(controller, "incompleteStarsSpr", EngineDriver.Placeholder("RegionStarsIncomplete"));
                Set(controller, "completeStarsSpr", EngineDriver.Placeholder("RegionStarsComplete"));
            }
        }

        /// <summary>The level menu: the region's levels (LevelSelectionController2) and the region button back to the region menu.</summary>
        static void LevelMenu(LevelMenuController level, RegionMenuController region, TransitionBtn conquest)
        {
            Set(level, "titleTxt", Label("Title", level.transform));
            TransitionBtn toRegions = Go("RegionBtn", level.transform, level, region);
            Set(level, "regionTxt", Label("Text", toRegions.transform));
            Set(level, "transitionBtn", toRegions);
            // The level menu keeps the start menu's conquest transition as well as its own route
            // back to the regions.
            Set(level, "startMenuTransitionBtn", conquest);

            LevelSelectionController2 regionLevels = Ui("RegionLevels", level.transform).AddComponent<LevelSelectionController2>();
            regionLevels.btnsContainer = regionLevels.transform;
            regionLevels.transitionBtn = toRegions;
            regionLevels.levelBtnPrefab = Resources.Load<LevelStarter>("Prefabs/MainMenu/LevelStarter");
        }

        /// <summary>The settings menu: sound and music sliders, reset, notifications, and the language chooser.</summary>
        static void SettingsMenu(SettingsMenuController settings)
        {
            Transform t = settings.transform;
            Set(settings, "settingsTitleTxt", Label("Title", t));
            Set(settings, "sfxTxt", Label("SfxTxt", t));
            Set(settings, "sfxSld", Sld("SfxSlider", t, settings, "SetSfxVolume"));
            Set(settings, "musicTxt", Label("MusicTxt", t));
            Set(settings, "musicSld", Sld("MusicSlider", t, settings, "SetMusicVolume"));
            Set(settings, "resetTxt", Label("Text", Btn("ResetBtn", t, settings, "Reset").transform));
            Set(settings, "notificationsTxt", Label("NotificationsTxt", t));
            // Not stored on the controller; only its change listener links it.
            Sld("NotificationsSlider", t, settings, "SetNotifications");
            Set(settings, "languageTxt", Label("LanguageTxt", t));
            Button languageBtn = Btn("LanguageBtn", t);
            Set(settings, "languageBtnTxt", Label("Text", languageBtn.transform));

            // Hidden until the language button opens it; picking a language closes it again.
            GameObject panel = Ui("LanguagePanel", t, false);
            Listen(languageBtn.onClick, panel, "SetActive", true);
            Set(settings, "selectLanguageTxt", Label("SelectLanguageTxt", panel.transform));
            foreach (string language in new[] { "English", "Spanish" })
            {
                // Each language name is both the argument to changeLanguage and the stem of the
                // text field, so "Spanish" fills "spanishTxt".
                Button button = Btn(language + "Btn", panel.transform, settings, "changeLanguage", language);
                Listen(button.onClick, panel, "SetActive", false);
                Set(settings, language.ToLower() + "Txt", Label("Text", button.transform));
            }
        }

        /// <summary>A slider from 0 to 1 (at 1, as the scene saves it) whose moves call the target's method with the value.</summary>
        static Slider Sld(string name, Transform parent, Object target, string method)
        {
            Slider slider = Ui(name, parent).AddComponent<Slider>();
            // The serialized value is set directly, before any listener exists, so the start value
            // calls nothing.
            Set(slider, "m_Value", 1f);
            Listen(slider.onValueChanged, target, method);
            return slider;
        }

        /// <summary>A menu as the scene holds it: its controller on a UI object under the canvas, hidden until a transition shows it.</summary>
        static T Menu<T>(string name, Canvas canvas, float music) where T : MenuController
        {
            return Music(Ui(name, canvas.transform, false).AddComponent<T>(), music);
        }

        /// <summary>The menu music's "Menu" parameter value set when the menu is entered.</summary>
        static T Music<T>(T menu, float value) where T : MenuController
        {
            Set(menu, "musicParameterName", "Menu");
            // Every menu uses the one parameter named "Menu"; only its value tells the menus
            // apart.
            Set(menu, "musicParameterValue", value);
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
            // The click is the only thing that runs this transition.
            Listen(button.onClick, transition, "Transition");
            return transition;
        }

        /// <summary>The menu's back button (Escape runs it too); a free one goes back where the menu was entered from.</summary>
        static TransitionBtn Back(MenuController menu, MenuController to, bool fixedDirection)
        {
            TransitionBtn back = Go("BackBtn", menu.transform, menu, to, fixedDirection);
            // Stored on the menu so it can run the same transition from Escape.
            Set(menu, "backBtn", back);
            return back;
        }
    }
}
