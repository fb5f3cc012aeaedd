/*
 * Drives the boot flow through World's scripted input and checks where each start lands. A first
 * run writes Level01 as the selected level, removes the stored music key and shows the loading
 * panel before entering Game. A later run, with resources already saved, goes to MainMenu instead.
 * A tap counts only once the splash has finished, Escape asks the engine to quit, and the proto
 * splash starts the first level on any key.
 */
using UnityEngine;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstRunGoesToTheFirstLevelAndLaterRunsToTheMainMenu()
        {
            Fresh();
            PlayerPrefs.SetString("music", "0.5");
            Do("wait 4", "tap");
            Assert.Equal("Level01", PlayerPrefs.GetString("LevelSelected", ""));
            Assert.False(PlayerPrefs.HasKey("music"));
            Assert.True(LoadingPanelController.Instance.gameObject.activeSelf);
            Do("wait 1");
            Assert.Equal("Game", EngineDriver.ActiveScene);

            ResourcesInventory.getResourcesInventory().addResource(Resources.Load<Resource>("GameResources/Bones"), 5);
            Restart();
            Do("wait 4", "tap", "wait 1");
            Assert.Equal("MainMenu", EngineDriver.ActiveScene);
            // The expected 25 includes the 5 Bones added before the restart, so the count survived
            // the save.
            Assert.Equal(25, Amount("Bones"));
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TapIsIgnoredUntilTheSplashHasFinished()
        {
            Fresh();
            // The tap comes one second in, while the splash is still running, so the scene stays
            // on Splash; the first test taps only after 4 s.
            Do("wait 1", "tap", "wait 1");
            Assert.Equal("Splash", EngineDriver.ActiveScene);
        }

        [Fact]
        public void EscapeQuitsTheSplash()
        {
            Fresh();
            Do("key Escape");
            Assert.True(EngineDriver.QuitRequested);
        }

        [Fact]
        public void AnyKeyInTheProtoSplashStartsTheFirstLevel()
        {
            Fresh("Proto splash");
            Do("key Space", "wait 0.5");
            Assert.Equal("Game", EngineDriver.ActiveScene);
            Assert.Equal("Level01", PlayerPrefs.GetString("LevelSelected", ""));
        }
    }
}
