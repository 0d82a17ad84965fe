/*
 * Plays the House and Shop scenes through Game.Play and checks walking by parsing player positions
 * from the show output. It then checks the food shop, the fridge and the perk corner together with
 * the PlayerStats, FoodInventory and PerkManager state they change. Click coordinates are world
 * tiles; the House has a wall near x = 2 that a path must go around, and a fridge near (-4, 2).
 * Two tests call PerkManager directly after an empty Play, to check the unlock rules and getter
 * values without the panel.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Walking, the food shop, the fridge and the perk corner, played through the host's scenes.
public class HomeTests
{
    static Vector3 PlayerAt => PlayerPersist.Instance.transform.position;

    [Fact]
    public void ClickOnAFreeTileWalksAroundTheWallAndAClickOnTheFridgeOpensIt()
    {
        // Twenty steps of 0.1 seconds, with a show after each, record the walk. The regex parses
        // each printed position with the invariant culture so that decimals read the same on any
        // machine.
        string output = Game.Play("click 4 0\n" + string.Concat(Enumerable.Repeat("wait 0.1\nshow\n", 20)), "House");
        var steps = Regex.Matches(output, @"Player \(player\) at \((\S+), (\S+)\)").Select(m =>
            (x: float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), y: float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)));
        // No step comes within one tile of x = 2 while |y| < 3, yet some step reaches |y| ≥ 3. So
        // the path went around the wall's end rather than through it, and it still ends on the
        // clicked tile.
        Assert.DoesNotContain(steps, p => Mathf.Abs(p.x - 2) < 1 && Mathf.Abs(p.y) < 3);
        Assert.Contains(steps, p => Mathf.Abs(p.y) >= 3);
        Assert.Equal(new Vector3(4, 0, 0), PlayerAt);

        output = Game.Play("click -4 2\nwait 4\nshow", "House");
        // A click on the fridge stops the player on a neighbouring tile, diagonals included, so
        // the larger of the two distances is exactly 1. Arriving there opens the Fridge panel.
        Assert.Equal(1f, System.Math.Max(Mathf.Abs(PlayerAt.x + 4), Mathf.Abs(PlayerAt.y - 2)));
        Assert.Contains("text: Fridge", output);
    }

    [Fact]
    public void ClicksOnTheWallOrOutsideTheMapDoNotMoveThePlayer()
    {
        // Both wall tiles and (21, 0), which is off the map, are refused, so the player never
        // leaves the origin.
        Game.Play("click 2 0\nwait 1\nclick 2 2\nwait 1\nclick 21 0\nwait 2", "House");
        Assert.Equal(Vector3.zero, PlayerAt);
    }

    [Fact]
    public void OnePlayerIsKeptHiddenOnMenusAndPlacedOnEachSpawnPoint()
    {
        // The player stays hidden on Menu and on the Cutscene that New Game opens.
        Game.Play("", "Menu");
        Assert.False(PlayerPersist.Instance.gameObject.activeSelf);
        Game.Play("press New Game\nwait 0.5");
        Assert.Equal("Cutscene", SceneManager.GetActiveScene().name);
        Assert.False(PlayerPersist.Instance.gameObject.activeSelf);

        Game.Play("", "Shop");
        Assert.Equal(new Vector3(0, -2, 0), PlayerAt);
        Game.Play("click 2 -2\nwait 1\nkey F4\nwait 0.5", "Shop");
        Assert.Equal("House", SceneManager.GetActiveScene().name);
        // Moving from Shop to House reuses the one player rather than adding a second
        // Player-tagged object. It shows the player again and places it on House's spawn at the
        // origin.
        Assert.Single(EngineLoop.AllObjects, go => go.tag == "Player");
        Assert.True(PlayerPersist.Instance.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, PlayerAt);
        Game.Play("key F5\nwait 0.5", "House");
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        Assert.False(PlayerPersist.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void FoodShopSellsAtTheSavingDiscountWhatThePlayerCanAfford()
    {
        // The save gives 20 money and perk 12, which prices goods at 90%: 130 becomes 117, and the
        // banana's 15 becomes 13.5. That price shows as 14 but is charged in full, so money ends
        // at 20 − 13.5 = 6.5.
        string output = Game.Play("press Continue\nwait 1\nclick -3 2\nwait 3\nshow\npress Buy 2\npress Buy\nshow",
            save: Game.Save("Shop", ",\"money\":20,\"unlockedPerks\":[12]"));
        string[] shows = output.Split("scene: ");
        foreach (string food in new[] { "Banana", "Pepsi", "Croissant", "Pizza", "Cake", "Steak" })
            Assert.Contains("text: " + food, shows[1]);
        Assert.Contains("text: +75\n  text: +28\n  text: +25\n  text: <s>130$</s> 117$", shows[1].Replace("\r", ""));
        Assert.Contains("text: <s>15$</s> 14$\n  button: Buy\n", shows[1].Replace("\r", ""));
        // With 20 money only the banana is affordable, so five of the six Buy buttons are disabled
        // and pressing "Buy 2" prints a refusal. After the purchase, all six are disabled.
        Assert.Equal(5, Regex.Matches(shows[1], @"button: Buy \(disabled\)").Count);
        Assert.Contains("disabled: Buy", output);
        Assert.Equal(6.5f, PlayerStats.Instance.money, 3);
        Assert.Equal(1, FoodInventory.Instance.counts["Banana"]);
        Assert.Equal(6, Regex.Matches(shows[2], @"button: Buy \(disabled\)").Count);
    }

    [Fact]
    public void FridgeShowsGainsTimesItsUpgradeAndEatingTakesOneAway()
    {
        // Food is 10 with two Cakes in the fridge, over Game.Save's energy and joy of 50.
        string output = Game.Play("press Continue\nwait 1\nclick -4 2\nwait 4\nshow\npress Eat\nshow\npress Eat\nshow",
            save: Game.Save("House", ",\"food\":10,\"foodNames\":[\"Cake\"],\"foodCounts\":[2]"));
        string[] shows = output.Replace("\r", "").Split("scene: ");
        Assert.Contains("text: Cake\n  text: x2\n  text: +60\n  text: +14\n  text: +18\n  button: Eat", shows[1]);
        Assert.Contains("text: x1", shows[2]);
        // One Cake adds its listed gains: food 10 + 60 = 70, joy 50 + 18 = 68 and energy 50 + 14.4
        // = 64.4, so the +14 shown was rounded.
        Assert.Contains("food 70, energy 64.4, joy 68,", shows[2]);
        Assert.DoesNotContain("Cake", shows[3]);
        // Eating the last Cake removes its entry from counts rather than leaving a zero.
        Assert.Empty(FoodInventory.Instance.counts);
    }

    [Fact]
    public void PerkCornerUnlocksAPerkOnlyAfterTheOneBelowIt()
    {
        // The perk corner is at (4, -3). "Unlock 2" is refused because the tier below it isn't
        // owned, and then "Unlock 1" buys Budget Basics.
        string output = Game.Play("click 4 -3\nwait 4\nshow\npress Unlock 2\npress Unlock 1\nshow", "House");
        string[] shows = output.Split("scene: ");
        Assert.Equal(15, Regex.Matches(shows[1], "button: Unlock").Count);
        Assert.Contains("text: Budget Basics", shows[1]);
        Assert.Contains("text: 3 pts  350$  3h", shows[1]);
        Assert.Contains("disabled: Unlock", output);
        Assert.Equal(new[] { PerkType.BasicBudget }, PerkManager.Instance.unlockedPerks);
        var s = PlayerStats.Instance;
        Assert.Equal((2, 140f, 9f), (s.perkPoints, s.money, s.currentHour));
        Assert.Contains("text: Unlocked", shows[2]);
        // Budget Basics alone sets the budget decay multiplier to 0.9.
        Assert.Equal(0.9f, PerkManager.Instance.GetBudgetDecayMultiplier());
    }

    [Fact]
    public void UnlockIsRefusedWithoutTheTierBelowPointsOrMoneyAndSpendsNothing()
    {
        Game.Play("", "House");
        var perks = PerkManager.Instance;
        var s = PlayerStats.Instance;
        s.money = 1000; s.perkPoints = 5;
        // AdvancedSaving needs BasicSaving first, and the refusal leaves points and money
        // untouched.
        Assert.False(perks.TryUnlockPerk(PerkType.AdvancedSaving));
        Assert.Equal((5, 1000f), (s.perkPoints, s.money));
        Assert.True(perks.TryUnlockPerk(PerkType.BasicSaving));
        // A second unlock of a perk already owned is refused.
        Assert.False(perks.TryUnlockPerk(PerkType.BasicSaving));
        s.perkPoints = 1;
        Assert.False(perks.TryUnlockPerk(PerkType.AdvancedSaving));
        // BasicSaving took 50 of the 1000 money. The refusal with one point took nothing more.
        Assert.Equal(950f, s.money);
        s.perkPoints = 5; s.money = 100;
        // Enough points but only 100 money is still refused.
        Assert.False(perks.TryUnlockPerk(PerkType.AdvancedSaving));
        Assert.Equal((5, 100f), (s.perkPoints, s.money));
        Assert.Equal(new[] { PerkType.BasicSaving }, perks.unlockedPerks);
    }

    [Fact]
    public void PerkGettersGiveTheHighestTierOwned()
    {
        Game.Play("", "House");
        var perks = PerkManager.Instance;
        // The perks are added straight to the list, skipping costs and order, so that only the
        // getters are tested.
        foreach (int p in new[] { 0, 1, 2, 6, 7, 9, 12, 13 }) perks.unlockedPerks.Add((PerkType)p);
        // With several tiers of a line owned, each getter gives the highest tier's value, such as
        // budget decay 0.65 instead of Budget Basics' 0.9.
        Assert.Equal((0.65f, 60f, 1.15f, 0.8f, 0.85f), (perks.GetBudgetDecayMultiplier(), perks.GetPassiveIncome(),
            perks.GetWorkMoneyMultiplier(), perks.GetShopDiscountMultiplier(), perks.GetBudgetWorkPenaltyMultiplier()));
        perks.unlockedPerks.Add(PerkType.MasterSaving);
        // Adding MasterSaving lowers the shop multiplier from 0.8 to 0.7 and brings a joy decay
        // penalty of 1.2.
        Assert.Equal((0.7f, 1.2f), (perks.GetShopDiscountMultiplier(), perks.GetSavingJoyDecayPenaltyMultiplier()));
    }
}
