/*
 * Plays the menus through Game.Play and checks both the printed panels and the engine state they
 * leave: the active scene, Time.timeScale, Application.quitRequested and the save file at
 * Game.SavePath. Saves go in as text from Game.Save and come back through JsonUtility into
 * GameData, so saving and continuing are checked as a round trip. The debug keys F3 to F8 serve
 * both as subjects and as shortcuts to scenes and perks.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Main menu, settings, pause menu, save and continue, sounds, debug keys, camera and the dropdown
// sample, played through the host.
public class MenuTests
{
    // Each `show` starts a section with "scene: ".
    static string[] Shows(string output) => output.Split("scene: ");

    [Fact]
    public void MenuWithoutASaveHasContinueDisabledAndQuitEndsTheGame()
    {
        // With no save, Continue is disabled: pressing it prints a refusal and stays on Menu. Quit
        // only sets the quit flag.
        string output = Game.Play("show\npress Continue\npress Quit");
        Assert.Contains("button: New Game\n  button: Continue (disabled)\n  button: Settings\n  button: Quit", output);
        Assert.Contains("disabled: Continue", output);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void NewGameAfterAContinuedGameDeletesTheSaveAndStartsOver()
    {
        // The continued save carries raised upgrades, two perks and Pizza in the fridge, all of
        // which New Game must undo.
        string output = Game.Play("press Continue\nshow\nkey Escape\npress Save & main menu\nwait 0.1\npress New Game",
            save: Game.Save("House", ",\"upgradelevels\":[3,2,1,1,1,1],\"unlockedPerks\":[0,3]," +
                                     "\"foodNames\":[\"Pizza\"],\"foodCounts\":[2]"));
        Assert.Contains("scene: House", output);
        // Money 2000 in the output shows that the save was loaded before New Game reset it.
        Assert.Contains("money 2000", output);
        Assert.Equal("Cutscene", SceneManager.GetActiveScene().name);
        // New Game deletes the save file and starts over at 200 money, day 1 and seven days to the
        // bandits. Perks and the fridge are empty, and the upgrades are back to Bed 1 and Plant 0.
        Assert.False(File.Exists(Game.SavePath));
        Assert.Equal((200f, 1, 7, false), (PlayerStats.Instance.money, PlayerStats.Instance.currentDay,
            PlayerStats.Instance.daysUntilBandits, PlayerStats.Instance.banditsPending));
        Assert.Empty(PerkManager.Instance.unlockedPerks);
        Assert.Empty(FoodInventory.Instance.counts);
        Assert.Equal(1, HomeUpgradeManager.Instance.GetUpgrade(UpgradeType.Bed).currentLevel);
        Assert.Equal(0, HomeUpgradeManager.Instance.GetUpgrade(UpgradeType.Plant).currentLevel);
    }

    [Fact]
    public void SettingsOpenFromBothMenusCloseAgainAndSetTheVolumes()
    {
        // On the main menu the sliders set the music volume and the click effect's volume, and
        // Back hides the panel.
        string[] shows = Shows(Game.Play("press Settings\nset Music Volume 0.3\nset Effects Volume 0.4\nshow\npress Back\nshow"));
        Assert.Contains("slider Music Volume: 0.3", shows[1]);
        Assert.Contains("audio: menu theme playing, volume 0.3", shows[1]);
        Assert.Contains("effect: uiClick, volume 0.4", shows[1]);
        Assert.DoesNotContain("button: Back", shows[2]);

        // From the pause menu, Settings replaces the pause panel, and Back brings the pause panel
        // back with Resume.
        shows = Shows(Game.Play("key Escape\npress Settings\nshow\npress Back\nshow", "House"));
        Assert.Contains("button: Back", shows[1]);
        Assert.DoesNotContain("button: Resume", shows[1]);
        Assert.Contains("button: Resume", shows[2]);
        Assert.DoesNotContain("button: Back", shows[2]);
    }

    [Fact]
    public void EscapePausesClosesTheSettingsFirstAndResumesAndQuitSaves()
    {
        string output = Game.Play("key Escape\npress Settings\nkey Escape\nshow", "House");
        Assert.Contains("button: Save & main menu", output);
        Assert.DoesNotContain("button: Back", output);
        // Escape over Settings returns to the pause panel, and the game stays stopped at timeScale
        // 0.
        Assert.Equal(0f, Time.timeScale);

        // A second Escape resumes the game and restores timeScale 1.
        Game.Play("key Escape\nkey Escape", "House");
        Assert.Equal(1f, Time.timeScale);

        // Settings opened from the main menu: Escape closes them and shows no pause panel.
        Assert.DoesNotContain("text: Paused", Game.Play("press Settings\nkey Escape\nshow"));

        // Quit from the pause menu writes the save before quitting and leaves timeScale at 1.
        Game.Play("key Escape\npress Quit", "House");
        Assert.True(File.Exists(Game.SavePath));
        Assert.True(Application.quitRequested);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void EscapeDoesNothingOverADialogueOrARandomEvent()
    {
        // Clicking the figure at (-3, 2) in Bandit starts a dialogue, and Escape over it pauses
        // nothing.
        Game.Play("click -3 2\nwait 2\nkey Escape", "Bandit");
        Assert.True(DialogueUIController.Instance.dialoguePanel.activeSelf);
        Assert.False(PauseMenu.Instance.IsPaused());

        // On quota day the bandits' escort shows after a travel.
        Game.Play("press Continue\nclick 0 -5\nwait 2\npress Shop\npress Walk\nwait 0.5\nkey Escape", save: Game.Save("House"));
        Assert.True(RandomEventUIController.Instance.IsShowing());
        Assert.False(PauseMenu.Instance.IsPaused());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SaveAndMainMenuThenContinueKeepsStatsUpgradesPerksAndFridge()
    {
        // In the Shop the player buys a banana at (-3, 2) and opens the upgrades at (3, 2) after
        // two lines of dialogue. The player then buys upgrade 4, unlocks negotiation with F8 and
        // saves to the menu.
        Game.Play("click -3 2\nwait 2\npress Buy\npress Close\nclick 3 2\nwait 3\n" + Game.Talk(2) +
                  "press Show me what you've got.\nwait 3\npress Upgrade 4\npress Close\nkey F8\n" +
                  "key Escape\npress Save & main menu", "Shop");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        string save = File.ReadAllText(Game.SavePath);
        GameData data = JsonUtility.FromJson<GameData>(save);
        // The save holds the Shop scene, the player at (1, 1) and money 35. The fourth upgrade
        // slot, which is Plant, is at level 1.
        Assert.Equal(("Shop", 1f, 1f, 35f), (data.sceneName, data.playerX, data.playerY, data.money));
        Assert.Equal(new[] { 1, 1, 0, 1, 0, 0 }, data.upgradelevels);
        Assert.Equal(new[] { 3, 4, 5 }, data.unlockedPerks);
        Assert.Equal(new[] { "Banana" }, data.foodNames);
        Assert.Equal(new[] { 1 }, data.foodCounts);

        // Continuing from that same text restores the scene, position, stats, upgrades, perks and
        // fridge.
        Game.Play("press Continue", save: save);
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
        Assert.Equal(new Vector3(1f, 1f, 0f), PlayerPersist.Instance.transform.position);
        Assert.Equal(35f, PlayerStats.Instance.money);
        Assert.Equal(1, HomeUpgradeManager.Instance.GetUpgrade(UpgradeType.Plant).currentLevel);
        Assert.Equal(3, PerkManager.Instance.unlockedPerks.Count);
        Assert.True(PerkManager.Instance.IsUnlocked(PerkType.MasterNegotiation));
        Assert.Equal(1, FoodInventory.Instance.counts["Banana"]);
    }

    [Fact]
    public void MusicStartsAfterItsDelayStopsInSilentScenesAndCappedEffectsStop()
    {
        // The house music is absent at 0.5 s but playing at 1.5 s, so its delay falls between the
        // two. The walking sound plays during travel and has stopped a second later.
        string[] shows = Shows(Game.Play("wait 0.5\nshow\nwait 1\nshow\nclick 0 -5\nwait 2\npress Shop\npress Walk\n" +
                                         "wait 1.5\nshow\nwait 1\nshow", "House"));
        Assert.DoesNotContain("audio: house theme", shows[1]);
        Assert.Contains("audio: house theme playing, volume 0.8", shows[2]);
        Assert.Contains("audio: travelWalk playing", shows[3]);
        Assert.Contains("audio: travelWalk stopped", shows[4]);

        // Leaving before the house music's delay ends keeps it out of the next scene.
        Assert.DoesNotContain("audio: house theme", Game.Play("key F7\nwait 2\nshow", "House"));

        // Continuing into Funeral stops the menu theme, and the Continue press plays the click
        // effect.
        string output = Game.Play("press Continue\nshow", save: Game.Save("Funeral"));
        Assert.Contains("audio: menu theme stopped", output);
        Assert.Contains("effect: uiClick", output);
    }

    [Fact]
    public void DebugKeysLoadScenesDeleteTheSaveAndUnlockNegotiation()
    {
        // F3 loads Bandit, F4 loads House and F8 unlocks all three negotiation tiers; none of them
        // deletes the save.
        string[] shows = Shows(Game.Play("key F3\nshow\nkey F4\nshow\nkey F8", "Shop", Game.Save("Shop")));
        Assert.StartsWith("Bandit", shows[1]);
        Assert.StartsWith("House", shows[2]);
        Assert.True(PerkManager.Instance.IsUnlocked(PerkType.BasicNegotiation));
        Assert.True(PerkManager.Instance.IsUnlocked(PerkType.AdvancedNegotiation));
        Assert.True(PerkManager.Instance.IsUnlocked(PerkType.MasterNegotiation));
        Assert.True(File.Exists(Game.SavePath));

        // F5, F6 and F7 each load their scene and delete the save.
        foreach (var (key, scene) in new[] { ("F5", "Credits"), ("F6", "GoodEnding"), ("F7", "BadEnding") })
        {
            Game.Play("key " + key, "House", Game.Save("House"));
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.False(File.Exists(Game.SavePath));
        }
    }

    [Fact]
    public void CameraSizeFollowsTheScreenHeight()
    {
        Game.Play("", "House");
        // At the default height of 1080 the size is 5, and at 540 it is 10, so halving the height
        // doubles the size.
        Assert.Equal(5f, Camera.main.orthographicSize);
        // Screen.height is static and shared by every test, so finally restores 1080 even when the
        // assert fails.
        try
        {
            Screen.height = 540;
            Game.Play("", "House");
            Assert.Equal(10f, Camera.main.orthographicSize);
        }
        finally { Screen.height = 1080; }
    }

    [Fact]
    public void DropdownSampleShowsAnErrorUntilThePlaceholderHasAChoice()
    {
        // Show Values reports an error while the placeholder dropdown has no selection, and it
        // lists the values once that dropdown is set to 1.
        string[] shows = Shows(Game.Play("press Show Values\nshow\nset Dropdown With Placeholder 1\npress Show Values\nshow",
                                         "DropdownSample"));
        Assert.Contains("text: Error: Please make a selection", shows[1]);
        Assert.Contains("text: Selected values:\n0 - 1", shows[2]);
    }
}
