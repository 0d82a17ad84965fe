/*
 * Each test runs a script of clicks, presses, keys, waits and show commands through Game.Play,
 * from a scene or a save, and splits the output on "scene: ". That makes shows[n] the n-th show's
 * dump, and shows[0] the text before it. The asserts read those dumps for text, buttons, sprites
 * and audio. Some tests also check the active scene, the save file or singleton state afterwards.
 */
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 5, 6, 8 and 9: the intro cutscene, the funeral, talking to people and the upgrade shop.
public class TalkingTests
{
    // Each click comes after the line has typed out, so it goes on to the next one.
    static string Next(int clicks) => string.Concat(Enumerable.Repeat("click 0 0\nwait 3\nshow\n", clicks));

    [Fact]
    public void TheCutscenePausesForThePhoneCallAndEndsAtTheFuneralWithoutASave()
    {
        // A save made during the cutscene, continued from the menu while its music plays.
        string output = Game.Play("press Continue\nwait 0.5\nshow\nwait 0.6\nshow\nwait 12\nshow\n" + Game.Talk(2) + "wait 8",
            save: Game.Save("Cutscene"));
        // Shows land at 0.5 s with the menu theme still playing and no player, at 1.1 s with it
        // stopped, and at 13.1 s, well past the 8 s timeline.
        string[] shows = output.Split("scene: ");

        Assert.StartsWith("Cutscene", shows[1]);
        Assert.Contains("audio: menu theme playing", shows[1]);
        Assert.DoesNotContain("sprite: Player", shows[1]);
        Assert.Contains("audio: menu theme stopped", shows[2]);
        // Past the timeline's 8 s, the call still holds it at 2 s.
        Assert.StartsWith("Cutscene", shows[3]);
        Assert.Contains("text: Phone\n  text: Hello? Is this her son?\n", shows[3]);
        Assert.Equal("Funeral", SceneManager.GetActiveScene().name);
        // After the closing lines and 8 s the Funeral scene is active, yet the cutscene's end must
        // leave no save file.
        Assert.False(File.Exists(Game.SavePath));
    }

    [Fact]
    public void EachMournerTalksWithTheirOwnLinesAndChoicesAndTheCoffinLeadsHome()
    {
        // Each mourner is a click position, the name expected in that talk's dump and the choice
        // pressed after six lines; a null choice means no press step.
        var mourners = new (string at, string speaker, string choice)[]
        {
            ("-4 1", "Uncle Vanya", "Thanks for being here."), ("-2 2", "Aunt Lena", "Thank you."),
            ("0 3", "Father Nikolai", null), ("2 2", "Aunt Masha", "I didn't know that."),
            ("4 1", "Mikhail", "Thank you for coming."), ("0 1", "Mum...", null)
        };
        string output = Game.Play(string.Concat(mourners.Select(m => "click " + m.at + "\nwait 3\nshow\n" + Game.Talk(6) +
            (m.choice == null ? "" : "press " + m.choice + "\n" + Game.Talk(4)))) + Game.Talk(3) + "wait 3", "Funeral");
        // shows[i + 1] is the show taken right after clicking the i-th mourner.
        string[] shows = output.Split("scene: ");

        for (int i = 0; i < mourners.Length; i++)
        {
            Assert.StartsWith("Funeral", shows[i + 1]);
            Assert.Contains("text: " + mourners[i].speaker + "\n", shows[i + 1]);
        }
        Assert.DoesNotContain("nothing to press", output);
        // Three more lines after the last entry, clicked at 0 1, leave the House scene active.
        Assert.Equal("House", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AnNpcsLinesTypeOutAndItsLastLineClosesAfterItsDelayAndGivesControlBack()
    {
        string output = Game.Play("click 3 2\nwait 2.2\nshow\nclick 0 0\nwait 0.2\nshow\nclick 0 0\nwait 0.2\nshow\nwait 3\n" +
            Next(3) + "click 0 0\nwait 1\nclick 0 0\nshow\nwait 1\nshow\nclick 1 -2\nwait 2\nshow\nclick 3 2\nwait 4\nshow", "Bandit");
        // At 2.2 s Hart's first line is half typed; a click completes it with the go-on hint, and
        // the next click starts the "Still" line partly typed.
        string[] shows = output.Split("scene: ");
        const string first = "text: Hey, look who showed up! Our favourite client.\n";

        Assert.Contains("text: Hart\n  text: Hey", shows[1]);
        Assert.DoesNotContain(first, shows[1]);
        Assert.Contains(first + "  text: (click to go on)", shows[2]);
        Assert.Contains("text: Still", shows[3]);
        Assert.DoesNotContain(first, shows[3]);
        Assert.Contains("text: Don't push it.\n", shows[6]);
        // A click does not cut the last line short; it closes once its delay is over.
        Assert.Contains("text: *grins*\n", shows[7]);
        // One more second with no input closes the dialogue, so Hart's name is gone.
        Assert.DoesNotContain("text: Hart", shows[8]);
        // The player moving to the clicked point 1 -2 shows control is back, and clicking Hart
        // again restarts at the first line.
        Assert.Contains("sprite: Player (player) at (1, -2)", shows[9]);
        Assert.Contains(first, shows[10]);
    }

    [Fact]
    public void AChoiceThePlayerCannotPayIsGreyed()
    {
        string toChoices = "press Continue\nclick 0 3\nwait 3\n" + Game.Talk(3) + "show\npress Pay up.";
        // At 499 money "Pay up." is listed disabled and pressing it reports so; at 500 it is
        // enabled.
        string output = Game.Play(toChoices, save: Game.Save("Bandit", ",\"money\":499,\"unlockedPerks\":[3]"));

        Assert.Contains("text: Well?\n  button: Pay up. (disabled)\n  button: More time.\n  button: I don't have it.\n", output);
        Assert.Contains("disabled: Pay up.", output);

        output = Game.Play(toChoices, save: Game.Save("Bandit", ",\"money\":500"));
        Assert.Contains("text: Well?\n  button: Pay up.\n", output);
        Assert.DoesNotContain("disabled", output);
    }

    [Fact]
    public void AnOutcomeAddsItsEffectsThenMultipliesTheDebt()
    {
        Game.Play("", "House");
        var node = new DialogueNode
        {
            type = DialogueNodeType.Outcome, moneyEffect = 50, joyEffect = -10, energyEffect = 5, foodEffect = 30,
            healthEffect = -20, timeEffect = 20, debtEffect = 1000, debtMultiplier = 1.1f
        };
        // A hand-built Outcome node goes straight to OnDialogueFinished, with no dialogue shown.
        DialogueUIController.Instance.OnDialogueFinished(DialogueOutcome.None, node);

        PlayerStats s = PlayerStats.Instance;
        // The asserts imply House starting values: money 200 + 50, joy 60 − 10, energy 80 + 5,
        // health 100 − 20, and 20 hours from day 1 hour 8 give day 2 hour 4.
        Assert.Equal((250f, 50f, 85f, 100f, 80f), (s.money, s.joy, s.energy, s.food, s.health));
        Assert.Equal((2, 4f), (s.currentDay, s.currentHour));
        // (5000 + 1000) × 1.1 = 6600, whereas multiplying first would give 5000 × 1.1 + 1000 =
        // 6500.
        Assert.Equal(6600f, s.totalDebt, 1);
    }

    [Fact]
    public void ButchSaysTheWeekTwoLinesFromTheirAssetOnlyInWeekTwo()
    {
        string talk = "press Continue\nclick -3 2\nwait 3\nshow\n" + Next(1);
        // Without weekNumber Butch says "..." then the return line; with weekNumber 2 the week-two
        // line replaces both.
        string output = Game.Play(talk, save: Game.Save("Bandit"));
        Assert.Contains("text: Butch\n  text: ...\n", output);
        Assert.Contains("text: You're back.\n", output);
        Assert.DoesNotContain("Week two", output);

        output = Game.Play(talk, save: Game.Save("Bandit", ",\"weekNumber\":2"));
        Assert.Contains("text: Butch\n  text: Week two. Same deal.\n", output);
        Assert.DoesNotContain("You're back.", output);
    }

    [Fact]
    public void HartMocksTheDebtAndTheMoneyUnderAHundred()
    {
        string talk = "press Continue\nclick 3 2\nwait 4\n" + Next(3);
        // A debt of 1234.6 prints as 1235; 99 money draws the pocket jibe, while 100 gets the mood
        // line instead.
        string output = Game.Play(talk, save: Game.Save("Bandit", ",\"money\":99,\"totalDebt\":1234.6"));
        Assert.Contains("text: Still owe 1235$. That's almost impressive.\n", output);
        Assert.Contains("text: What's that in your pocket — 99$? Ha.\n", output);

        output = Game.Play(talk, save: Game.Save("Bandit", ",\"money\":100"));
        Assert.Contains("text: Pedro's in a good mood today. Relatively speaking.\n", output);
        Assert.DoesNotContain("in your pocket", output);
    }

    [Fact]
    public void TheShopWorkerSellsUpgradesThatTheHouseThenShows()
    {
        // Declining first and then asking again shows that the choice buttons alone open no
        // upgrade panel.
        string toChoices = "click 3 2\nwait 3\n" + Game.Talk(3) + "show\n";
        string output = Game.Play("press Continue\n" + toChoices + "press Not right now.\nwait 4\n" + toChoices +
            "press Show me what you've got.\nwait 4\nshow\npress Upgrade 3\nshow\npress Close\nkey F4\nwait 1\nshow",
            save: Game.Save("Shop"));
        string[] shows = output.Split("scene: ");

        Assert.Contains("text: ...\n  button: Show me what you've got.\n  button: Not right now.\n  sprite", shows[2]);
        Assert.DoesNotContain("text: Upgrades", shows[2]);
        Assert.Contains("text: Upgrades\n" +
            "  text: Bed\n  text: Base\n  text: Energy per sleep: +16/hr\n  text: 400$\n  button: Upgrade\n" +
            "  text: Fridge\n  text: Base\n  text: Food restores x1.5\n  text: 600$\n  button: Upgrade\n" +
            "  text: Computer\n  text: None\n  text: +15 joy per session\n  text: 200$\n  button: Upgrade\n" +
            "  text: Plant\n  text: None\n  text: Joy decays 10% slower\n  text: 150$\n  button: Upgrade\n" +
            "  text: Painting\n  text: None\n  text: +3 joy per sleep\n  text: 200$\n  button: Upgrade\n" +
            "  text: Pet\n  text: None\n  text: Energy decays 10% slower\n  text: 250$\n  button: Upgrade\n", shows[3]);
        // "Upgrade 3" hits the third button, Computer: it goes from None to Base with the next
        // price 700$, money drops by 200 to 1800, and this row is UpgradeType.TV.
        Assert.Contains("text: Computer\n  text: Base\n  text: +25 joy per session\n  text: 700$\n", shows[4]);
        Assert.Equal(1800f, PlayerStats.Instance.money);
        Assert.Equal(1, HomeUpgradeManager.Instance.GetUpgrade(UpgradeType.TV).currentLevel);
        // After closing the panel, F4 and one second leave House showing the bought TV beside the
        // Bed.
        Assert.StartsWith("House", shows[5]);
        Assert.Contains("sprite: Bed (Bed base) at (-4, -2)\n  sprite: TV (TV base) at (-1, 3)\n", shows[5]);
        Assert.Null(UnityEngine.GameObject.Find("Plant"));   // not bought, so hidden
    }
}
