/*
 * Drives the main menu through typed commands and checks what is shown, what PlayerPrefs hold and
 * which scene is active. Each test starts on a new data folder, so choices made in one never reach
 * another. The second test seeds level progress and a pass record before loading the menu itself;
 * the others open the menu scene directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void MenusSwitchAndGoBackAndTheChosenRegionsLevelStartsTheGame()
        {
            Fresh("MainMenu");
            Do("wait 1", "click ConquestBtn", "wait 1");
            Assert.True(Shown("RegionMenu") && !Shown("StartMenu"));
            // Escape on the region menu is expected to lead back to the start menu, whose Settings
            // button is clicked next. The check below also confirms the program did not quit,
            // unlike Escape pressed on the start menu itself in a later test.
            Do("key Escape", "wait 1", "click SettingsBtn", "wait 1", "click BackBtn", "wait 1");
            Assert.True(Shown("StartMenu") && !Shown("SettingsMenu") && !Shown("RegionMenu"));
            Assert.False(EngineDriver.QuitRequested);

            Do("click ConquestBtn", "wait 1", "click GUERRILLABtn", "wait 1", "hover RegionLevels/Level 2Btn");
            Assert.Equal("GUERRILLA", PlayerPrefs.GetString("RegionSelected"));
            Assert.True(Shown("Level 2Btn/Requirements/UnitRequirement(Clone)"));
            // Hovering Level 1 hides Level 2's requirements. Since GUERRILLA is now stored as the
            // chosen region, Conquest is expected to open the level menu rather than the region
            // list.
            Do("hover RegionLevels/Level 1Btn", "key Escape", "wait 1", "click BackBtn", "wait 1", "click ConquestBtn", "wait 1");
            Assert.False(Shown("Level 2Btn/Requirements"));
            Assert.True(Shown("LevelMenu") && !Shown("RegionMenu"));
            Do("click RegionLevels/Level 1Btn", "wait 1");
            Assert.Equal("Game", EngineDriver.ActiveScene);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void BackToUnitSendingTheLevelMenuOpensAndAPassedRegionShowsItsNameBesideItsStars()
        {
            // No scene is loaded, so level progress and the pass record can be set before the menu
            // starts and reads them.
            Fresh(null);
            foreach (LevelData level in LevelData.getLevelsForZone(KeyRegionName.GUERRILLA)) level.LevelProgress.ObjectivesDone = 1;
            // With the ExitToUnitSend record present, the menu opens on the level menu, and the
            // record is expected to be gone once it has been read.
            PassData.createPassData("ExitToUnitSend");
            EngineDriver.LoadScene("MainMenu");
            Do("wait 1");
            Assert.True(Shown("LevelMenu") && !Shown("StartMenu"));
            Assert.Null(Find<PassData>());
            Do("click RegionBtn", "wait 1");
            Assert.Equal((Say("Warzone"), "07/21"), (Text("GUERRILLABtn/Completed/RegionName"), Text("GUERRILLABtn/Completed/StarsCompleted")));
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheOlderLevelListRefusesWithoutZombiesAndEscapeOnTheStartMenuQuits()
        {
            Fresh("MainMenu");
            Do("wait 1");
            UnitsInventory units = UnitsInventory.getUnitsInventory();
            // Iterates over a copy because each removal changes the inventory's own collection;
            // with every unit removed, the squad is empty.
            foreach (UnitDetail unit in units.UnitDetails.ToArray()) units.removeUnit(unit.EntityDataRelated, unit.Quantity);
            Do("click AllLevels/Level 1Btn", "wait 1");
            Assert.Equal("Aún queda espacio en el escuadrón: añade más zombis", Text("Message"));
            Assert.False(PlayerPrefs.HasKey("LevelSelected"));
            Do("key Escape");
            Assert.True(EngineDriver.QuitRequested);
        }

        [Fact]
        public void SettingsSaveTheVolumesSwitchTheLanguageAndResetWipesTheSaves()
        {
            Fresh("MainMenu");
            // Writes the units file first, so that its deletion by the reset button can be
            // checked.
            Persister.SaveUnitsInventory();
            Do("wait 1", "click SettingsBtn", "wait 1", "set MusicSlider 0.25", "click LanguageBtn", "click EnglishBtn");
            FMODUnity.RuntimeManager.GetBus("bus:/Music").getVolume(out float volume);
            Assert.Equal(0.25f, volume);
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("music"));
            Assert.Equal("Settings", EngineDriver.FindActive("SettingsMenu/Title").GetComponent<UnityEngine.UI.Text>().text);
            Do("click ResetBtn");
            Assert.Equal("Proto splash", EngineDriver.ActiveScene);
            Assert.False(File.Exists(Path.Combine(DataPath, "unitsInventory.xml")));
            Assert.False(PlayerPrefs.HasKey("music") || PlayerPrefs.HasKey("language"));
        }

        [Fact]
        public void GameOverGoesBackToTheMainMenuOnlyAfterItsAnimation()
        {
            Fresh("GameOver");
            // One second in, the click must be ignored; after two and a half seconds in all, the
            // same click leaves the scene.
            Do("wait 1", "click BackgroundBtn");
            Assert.Equal("GameOver", EngineDriver.ActiveScene);
            Do("wait 1.5", "click BackgroundBtn");
            Assert.Equal("MainMenu", EngineDriver.ActiveScene);
        }
    }
}
