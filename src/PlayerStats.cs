using UnityEngine;

/// <summary>
/// Persistent singleton holding every stat that GameData saves. Food, energy and joy stay within
/// 0..100; money can only be spent when there is enough of it.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    public static PlayerStats Instance;

    [Header("Needs (0..100)")]
    public float joy;
    public float energy;
    public float food;
    public float health;

    [Header("Money")]
    public float money;
    public float totalDebt;

    [Header("Time")]
    public int   currentDay;
    public float currentHour;

    [Header("Bandits")]
    public int    daysUntilBandits;
    public bool   banditsPending;
    public float  weeklyQuota;
    public int    weekNumber;
    public float  quotaGrowthPerWeek;
    public string banditSceneName = "Bandit";

    [Header("Perks")]
    public int perkPoints;

    void Awake()
    {
        // Same pattern as the other managers: the first instance survives scene loads.
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); return; }

        ResetToDefaults();
    }

    void Start()
    {
        // Outcome nodes carry their effects; they apply once the dialogue has finished.
        if (DialogueUIController.Instance != null)
            DialogueUIController.Instance.OnDialogueFinished += ApplyOutcomeEffects;
    }

    /// <summary>
    /// Every start value of a new game lives here.
    /// </summary>
    public void ResetToDefaults()
    {
        joy = 60f; energy = 80f; food = 80f; health = 100f;
        money = 200f; totalDebt = 5000f;
        currentDay = 1; currentHour = 8f;
        daysUntilBandits = 7; banditsPending = false;
        weeklyQuota = 500f; weekNumber = 1; quotaGrowthPerWeek = 100f;
        perkPoints = 3;
    }

    // ── Save / Load ──────────────────────────────────────────────

    public void SaveStats(GameData data)
    {
        data.joy = joy; data.energy = energy; data.food = food; data.health = health;
        data.money = money; data.totalDebt = totalDebt;
        data.currentDay = currentDay; data.currentHour = currentHour;
        data.daysUntilBandits = daysUntilBandits; data.banditsPending = banditsPending;
        data.weeklyQuota = weeklyQuota; data.weekNumber = weekNumber;
        data.quotaGrowthPerWeek = quotaGrowthPerWeek;
        data.perkPoints = perkPoints;
    }

    public void LoadStats(GameData data)
    {
        joy = data.joy; energy = data.energy; food = data.food; health = data.health;
        money = data.money; totalDebt = data.totalDebt;
        currentDay = data.currentDay; currentHour = data.currentHour;
        daysUntilBandits = data.daysUntilBandits; banditsPending = data.banditsPending;
        weeklyQuota = data.weeklyQuota; weekNumber = data.weekNumber;
        quotaGrowthPerWeek = data.quotaGrowthPerWeek;
        perkPoints = data.perkPoints;
    }

    // ── Changes ──────────────────────────────────────────────────

    public void AddFood(float amount)   => food   = Mathf.Clamp(food + amount, 0f, 100f);
    public void AddEnergy(float amount) => energy = Mathf.Clamp(energy + amount, 0f, 100f);
    public void AddJoy(float amount)    => joy    = Mathf.Clamp(joy + amount, 0f, 100f);

    /// <summary>
    /// Returns false and changes nothing when the money is short.
    /// </summary>
    public bool SpendMoney(float amount)
    {
        if (money < amount) return false;
        money -= amount;
        return true;
    }

    public void SpendPerkPoints(int amount) => perkPoints -= amount;

    /// <summary>
    /// Each hour past midnight rolls into a new day, which brings the bandits one day closer; at 0
    /// they are due (banditsPending).
    /// </summary>
    public void SpendTime(float hours)
    {
        currentHour += hours;
        while (currentHour >= 24f)
        {
            currentHour -= 24f;
            currentDay++;
            if (daysUntilBandits > 0) daysUntilBandits--;
            if (daysUntilBandits == 0) banditsPending = true;
        }
    }

    /// <summary>
    /// Adds a dialogue outcome's or a random event's effects: stats added, time spent, debt added.
    /// </summary>
    public void ApplyEffects(float moneyDelta, float joyDelta, float energyDelta, float foodDelta,
                             float healthDelta, float hours, float debtDelta)
    {
        money += moneyDelta;
        AddJoy(joyDelta);
        AddEnergy(energyDelta);
        AddFood(foodDelta);
        health = Mathf.Clamp(health + healthDelta, 0f, 100f);
        if (hours > 0f) SpendTime(hours);
        totalDebt += debtDelta;
    }

    /// <summary>
    /// Listeners that act on an outcome later (BanditDialogue) see these effects already applied.
    /// </summary>
    void ApplyOutcomeEffects(DialogueOutcome outcome, DialogueNode node)
    {
        ApplyEffects(node.moneyEffect, node.joyEffect, node.energyEffect, node.foodEffect,
                     node.healthEffect, node.timeEffect, node.debtEffect);
        totalDebt *= node.debtMultiplier;
    }
}
