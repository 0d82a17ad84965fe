/*
 * Plays the travel map, the random events after a trip and the weekly negotiation in the Bandit
 * scene through Game.Play, then checks the printed show sections and the state left in
 * PlayerStats, SceneManager and the event UI. Most tests continue from Game.Save, so the expected
 * numbers follow from its quota-day values of 2000 money, 5000 debt and a 500 quota. The travel
 * tests seed UnityEngine.Random so that a known event, or none, follows a trip. Output is split on
 * "scene: ", so shows[n] is the n-th show.
 */
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 13-15: the map and travel, random events after a trip, and Pedro's weekly negotiation.
public class BanditTests
{
    /// <summary>
    /// Clicks the tile at (0, -5) and waits two seconds, after which the map panel is open, as the
    /// shows that follow expect.
    /// </summary>
    const string OpenMap = "click 0 -5\nwait 2\n";

    // Continues the save in the Bandit scene, walks to Pedro and talks up to his "Well?" choices.
    static readonly string ToPedro = "press Continue\nclick 0 3\nwait 3\n" + Game.Talk(3) + "show\n";

    /// <summary>
    /// Checks the state a finished negotiation leaves. Money and debt are rounded so that float
    /// arithmetic in the deals can't break exact equality. The week becomes 2 with a quota of 600,
    /// which is the save's 500 plus its quotaGrowthPerWeek of 100, and the player is back in House
    /// with seven days to go.
    /// </summary>
    static void AssertNextWeekAtHome(float money, float debt)
    {
        PlayerStats s = PlayerStats.Instance;
        Assert.Equal((money, debt), ((float)Math.Round(s.money), (float)Math.Round(s.totalDebt)));
        Assert.Equal((2, 600f, 7, false), (s.weekNumber, s.weeklyQuota, s.daysUntilBandits, s.banditsPending));
        Assert.Equal("House", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MapShowsThePlacesAndTheBusTakesThePlayerToTheShop()
    {
        UnityEngine.Random.InitState(0);   // no random event after this trip
        // Three shows: the map, the ways to reach the Shop, and the map again after arriving
        // there.
        string output = Game.Play(OpenMap + "show\npress Shop\nshow\npress Bus\nwait 1\n" + OpenMap + "show", "House");
        string[] shows = output.Split("scene: ");

        // House is greyed as the current place and Bandit as not yet due, seven days away on a
        // fresh House start.
        Assert.Contains("place: House (greyed)\n  text: You are here\n  place: Shop\n  place: Bandit (greyed)\n  text: 7d\n", shows[1]);
        Assert.Contains("text: Shop\n" +
                        "  button: walk: 2h, 0$, food 10, energy 15, joy 5\n" +
                        "  button: bike: 1h, 5$, food 5, energy 10, joy 0\n" +
                        "  button: bus: 0.5h, 15$, food 0, energy 5, joy -5\n" +
                        "  button: taxi: 0.2h, 40$, food 0, energy 0, joy 5\n", shows[2]);
        Assert.StartsWith("Shop", shows[3]);
        Assert.Contains("place: House\n  place: Shop (greyed)\n  text: You are here\n", shows[3]);
        PlayerStats s = PlayerStats.Instance;
        // Only the bus leg's costs apply, since the seed leaves no event after the trip.
        Assert.Equal((185f, 8.5f, 75f, 65f), (s.money, s.currentHour, s.energy, s.joy));
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AGreyedPlaceAndAWayThePlayerCannotPayAreRefused()
    {
        // The save leaves only 10 money and puts the bandits three days away.
        string output = Game.Play("press Continue\n" + OpenMap + "press Bandit\nshow\npress Shop\npress Bus\npress Taxi\nwait 1\nshow",
            save: Game.Save("House", ",\"money\":10,\"daysUntilBandits\":3,\"banditsPending\":false"));
        string[] shows = output.Split("scene: ");

        // With days still left, Bandit is greyed and pressing it offers no way to travel there.
        Assert.Contains("place: Bandit (greyed)\n  text: 3d\n", shows[1]);
        Assert.DoesNotContain("button: walk", shows[1]);
        Assert.Contains("Not enough money to travel by bus", output);
        Assert.Contains("Not enough money to travel by taxi", output);
        PlayerStats s = PlayerStats.Instance;
        // Every value still equals the save. The 10 money is below the bus's 15 and the taxi's 40,
        // so nothing was spent, and the one-second wait moved no game hour.
        Assert.Equal((10f, 9f, 50f, 50f, 50f), (s.money, s.currentHour, s.food, s.energy, s.joy));
        Assert.Equal("House", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AfterAContinueTheMapSaysYouAreHereOnTheSavedPlace()
    {
        string output = Game.Play("press Continue\n" + OpenMap + "show",
            save: Game.Save("Shop", ",\"daysUntilBandits\":3,\"banditsPending\":false"));
        // The saved sceneName, not a House start, decides where "You are here" appears.
        Assert.Contains("place: House\n  place: Shop (greyed)\n  text: You are here\n", output);
    }

    [Fact]
    public void AnEventAfterATripAppliesTheChosenEffectsAndShowsItsResult()
    {
        UnityEngine.Random.InitState(1);   // "Bonus!" after this trip
        string output = Game.Play(OpenMap + "press Shop\npress Bus\nshow\npress Save it\nshow\npress Continue", "House");
        string[] shows = output.Split("scene: ");

        // The panel lists the title, the text and one button per choice. After a choice, only the
        // result text and a single Continue remain.
        Assert.Contains("text: Bonus!\n  text: Your boss noticed your effort and gave you a bonus.\n" +
                        "  button: Save it\n  button: Treat yourself\n", shows[1]);
        Assert.Contains("text: Debt won't pay itself.\n  button: Continue\n", shows[2]);
        Assert.DoesNotContain("button: Treat yourself", shows[2]);
        PlayerStats s = PlayerStats.Instance;
        Assert.Equal((385f, 70f), (s.money, s.joy));   // bus: -15 money, +5 joy; "Save it": +200, +5
        Assert.False(RandomEventUIController.Instance.IsShowing());
    }

    [Fact]
    public void TheOrdinaryPickNeverGivesTheEscortOrHyperOrCrisisEvents()
    {
        Game.Play("", "House");
        RandomEventUIController ui = RandomEventUIController.Instance;
        // Titles of the escort event and of every event gated on hyper or crisis.
        var special = RandomEventData.Instance.allEvents
            .Where(e => e.id == "bandit_escort" || e.requiresHyper || e.requiresCrisis).Select(e => e.title).ToList();
        var shown = new System.Collections.Generic.HashSet<string>();
        // Each seed makes ShowAfterTravel pick the same way every time. Seeds that show nothing
        // add no title, and hiding eventPanel afterwards keeps IsShowing about the next seed
        // alone.
        for (int seed = 0; seed < 500; seed++)
        {
            UnityEngine.Random.InitState(seed);
            ui.ShowAfterTravel();
            if (ui.IsShowing()) shown.Add(ui.titleText.text);
            ui.eventPanel.SetActive(false);
        }
        // Over these seeds the ordinary pick reaches fourteen distinct titles, and none of them is
        // special.
        Assert.Equal(14, shown.Count);
        Assert.Empty(shown.Intersect(special));
    }

    [Fact]
    public void OnQuotaDayTheBanditsCanBeVisitedAndATripEndsWithTheirEscort()
    {
        // Game.Save's defaults put daysUntilBandits at 0 and banditsPending at true. So the map
        // opens Bandit as quota day, and the escort event follows the bus trip.
        string output = Game.Play("press Continue\n" + OpenMap + "show\npress Shop\npress Bus\nshow\npress Go with them\nwait 1",
            save: Game.Save("House"));
        string[] shows = output.Split("scene: ");

        Assert.Contains("place: Bandit\n  text: Quota day!\n", shows[1]);
        Assert.Contains("text: The Bandits Are Here\n  text: Men in black have shown up. Time to pay your debts.\n" +
                        "  button: Go with them\n", shows[2]);
        // Going with the escort lands in Bandit even though the trip was to the Shop.
        Assert.Equal("Bandit", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PayingPedroTheQuotaStartsTheNextWeekAtHome()
    {
        // Paying the 500 quota from 2000 money and 5000 debt leaves 1500 and 4500.
        string output = Game.Play(ToPedro + "press Pay up.\n" + Game.Talk(3) + "wait 3", save: Game.Save("Bandit"));

        // Without negotiation perks, only paying and refusing are offered.
        Assert.Contains("text: Well?\n  button: Pay up.\n  button: I don't have it.\n", output);
        AssertNextWeekAtHome(1500, 4500);
    }

    /// <summary>
    /// Perks 3, 4 and 5 are the three negotiation tiers, the set that F8 unlocks in MenuTests. Each
    /// row lists the choices pressed in order and the money and debt expected afterwards. For
    /// example, "Half now." pays 250, half the quota, so money ends at 1750, and "Forget it." ends
    /// with the same 1500 and 4500 as a plain payment.
    /// </summary>
    [Theory]
    [InlineData("3", "More time.", 2000, 5750)]
    [InlineData("3,4", "Half now.", 1750, 4845)]
    [InlineData("3,4,5", "A proposition.|Pay partial.", 1750, 4845)]
    [InlineData("3,4,5", "A proposition.|One more week.", 2000, 5250)]
    [InlineData("3,4,5", "A proposition.|About the debt.|Every week.", 1500, 4250)]
    [InlineData("3,4,5", "A proposition.|About the debt.|Forever?", 1500, 4350)]
    [InlineData("3,4,5", "A proposition.|About the debt.|Forget it.", 1500, 4500)]
    public void EachNegotiationPerkOffersItsDealAndItEndsTheWeek(string perks, string choices, float money, float debt)
    {
        string[] path = choices.Split('|');
        // Each choice is pressed, its replies are clicked through eight times and the screen is
        // shown, so every step's choice list reaches the output. The final wait lets the scene
        // change.
        string output = Game.Play(ToPedro + string.Concat(path.Select(c => "press " + c + "\n" + Game.Talk(8) + "show\n")) + "wait 3",
            save: Game.Save("Bandit", ",\"unlockedPerks\":[" + perks + "]"));

        // Only the highest negotiation tier adds its one choice between paying and refusing.
        Assert.Contains("button: Pay up.\n  button: " + path[0] + "\n  button: I don't have it.\n", output);
        // The proposition opens three sub-choices, and "About the debt." opens three more.
        if (path.Length > 1)
            Assert.Contains("button: Pay partial.\n  button: One more week.\n  button: About the debt.\n", output);
        if (path.Length > 2)
            Assert.Contains("button: Every week.\n  button: Forever?\n  button: Forget it.\n", output);
        // Guards that each choice in the path found a button to press.
        Assert.DoesNotContain("nothing to press", output);
        AssertNextWeekAtHome(money, debt);
    }

    [Fact]
    public void RefusingEndsBadlyAndPayingTheLastOfTheDebtEndsWell()
    {
        // Refusing with no perks leads straight to BadEnding.
        Game.Play(ToPedro + "press I don't have it.\n" + Game.Talk(6) + "wait 3", save: Game.Save("Bandit"));
        Assert.Equal("BadEnding", SceneManager.GetActiveScene().name);

        // A debt of 500 equals the quota, so paying it brings the debt to 0 and leads to
        // GoodEnding instead of a new week.
        Game.Play(ToPedro + "press Pay up.\n" + Game.Talk(3) + "wait 3", save: Game.Save("Bandit", ",\"totalDebt\":500"));
        Assert.Equal("GoodEnding", SceneManager.GetActiveScene().name);
        Assert.Equal((1500f, 0f), (PlayerStats.Instance.money, PlayerStats.Instance.totalDebt));
    }
}
