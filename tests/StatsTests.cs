/*
 * Each test runs an empty script in House through Game.Play, then drives the PlayerStats or
 * FoodInventory singleton directly and checks its public fields.
 */
using Xunit;

// The rules PlayerStats and FoodInventory carry, on the managers the host keeps across scenes.
public class StatsTests
{
    [Fact]
    public void MoneyThatIsShortIsNotSpent()
    {
        Game.Play("", "House");
        var stats = PlayerStats.Instance;
        stats.money = 40;
        // Spending more than is held fails and leaves money unchanged, while spending exactly all
        // 40 succeeds and leaves 0.
        Assert.False(stats.SpendMoney(50));
        Assert.Equal(40, stats.money);
        Assert.True(stats.SpendMoney(40));
        Assert.Equal(0, stats.money);
    }

    [Fact]
    public void TimePastMidnightStartsANewDayAndBringsTheBanditsCloser()
    {
        Game.Play("", "House");
        var stats = PlayerStats.Instance;
        stats.currentHour = 20; stats.daysUntilBandits = 2;
        // 20 plus 6 is hour 26, so the day rolls to 2 at hour 2 and the countdown drops from 2 to
        // 1; another 24 hours reaches day 3 and a countdown of 0, which sets banditsPending.
        stats.SpendTime(6);
        Assert.Equal((2, 2f, 1, false), (stats.currentDay, stats.currentHour, stats.daysUntilBandits, stats.banditsPending));
        stats.SpendTime(24);
        Assert.Equal((3, 0, true), (stats.currentDay, stats.daysUntilBandits, stats.banditsPending));
    }

    [Fact]
    public void NeedsStayWithinZeroAndAHundred()
    {
        Game.Play("", "House");
        var stats = PlayerStats.Instance;
        stats.AddFood(500); stats.AddEnergy(-500); stats.AddJoy(15);
        // Food clamps at 100 and energy at 0, and joy ending at 75 after adding 15 means it starts
        // at 60 here.
        Assert.Equal((100f, 0f, 75f), (stats.food, stats.energy, stats.joy));
    }

    [Fact]
    public void FridgeCountsGoUpAndDownAndEmptyFoodsAreGone()
    {
        Game.Play("", "House");
        var fridge = FoodInventory.Instance;
        FoodItem pizza = FoodDatabase.Instance.GetFoodByName("Pizza");
        fridge.AddFood(pizza.Copy()); fridge.AddFood(pizza.Copy());
        fridge.RemoveFood("Pizza");
        Assert.Equal(1, fridge.counts["Pizza"]);
        fridge.RemoveFood("Pizza");
        Assert.False(fridge.counts.ContainsKey("Pizza"));
        // Removing a name that is no longer held must not throw or add an entry.
        fridge.RemoveFood("Pizza");
        Assert.Empty(fridge.counts);
    }
}
