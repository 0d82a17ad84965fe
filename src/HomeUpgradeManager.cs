/*
 * Holds the catalogue of six upgradeable home objects and the level each one is at, as a
 * scene-surviving singleton. Awake builds each object's three priced levels in code. TryUpgrade
 * charges the next level's price through PlayerStats, advances the level and asks
 * HomeVisualManager to redraw. The stat getters turn each object's current level into a gameplay
 * number, with a fallback when it is unowned. Save and load store the levels as a plain int array
 * matched by list position, so the order in which InitializeUpgrades adds entries is part of the
 * save format.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class UpgradeLevel
{
    public string levelName;      // Base, Good, Premium
    public string description;
    public int price;
    /// <summary>
    /// Some getters use this as a flat amount (bed, TV, painting) and others as a multiplier
    /// (fridge, plant, humidifier). For example, the plant's 0.9 means joy decays at 90% speed.
    /// </summary>
    public float bonusValue;      // the actual effect

    public UpgradeLevel(string name, string desc, int cost, float bonus)
    {
        levelName = name;
        description = desc;
        price = cost;
        bonusValue = bonus;
    }
}

public enum UpgradeType { Bed, Fridge, TV, Plant, Painting, Humidifier }

/// <summary>
/// One upgradeable home object; currentLevel 0 means not bought, level 1 is levels[0].
/// </summary>
[System.Serializable]
public class HomeUpgrade
{
    public UpgradeType upgradeType;
    public string displayName;
    public int currentLevel;
    public List<UpgradeLevel> levels = new List<UpgradeLevel>();

    /// <summary>
    /// Because level 1 is levels[0], currentLevel also indexes the next level. With three levels,
    /// currentLevel 3 is max, and currentLevel 1 makes GetNextLevel return levels[1] ("Good").
    /// </summary>
    public bool IsMaxLevel => currentLevel >= levels.Count;

    public UpgradeLevel GetNextLevel() => IsMaxLevel ? null : levels[currentLevel];

    /// <summary>
    /// Level 2 reads levels[1].bonusValue. Level 0 gives 0 rather than indexing levels[-1].
    /// </summary>
    public float GetCurrentBonus() => currentLevel > 0 ? levels[currentLevel - 1].bonusValue : 0f;
}

public class HomeUpgradeManager : MonoBehaviour
{
    public static HomeUpgradeManager Instance;

    public List<HomeUpgrade> upgrades = new List<HomeUpgrade>();

    void Awake()
    {
        // Only the first instance initializes and survives scene loads, so levels bought earlier
        // persist. A later duplicate destroys itself before it can reset the list.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            InitializeUpgrades();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void InitializeUpgrades()
    {
        // Clearing first means the list comes only from this code, replacing any entries set in
        // the inspector.
        upgrades.Clear();

        // --- Bed: +13/+16/+20 energy/hr ---
        HomeUpgrade bed = new HomeUpgrade
        {
            upgradeType = UpgradeType.Bed,
            displayName = "Bed",
            currentLevel = 1
        };
        // Bed and fridge start at level 1 with a free Base level. The other objects start at 0, so
        // their first purchase pays levels[0].price, for example 200 for the TV.
        bed.levels.Add(new UpgradeLevel("Base", "Energy per sleep: +13/hr", 0, 13f));
        bed.levels.Add(new UpgradeLevel("Good", "Energy per sleep: +16/hr", 400, 16f));
        bed.levels.Add(new UpgradeLevel("Premium", "Energy per sleep: +20/hr", 1000, 20f));
        upgrades.Add(bed);

        // --- Fridge: food restores 1.2x / 1.5x / 2.0x ---
        HomeUpgrade fridge = new HomeUpgrade
        {
            upgradeType = UpgradeType.Fridge,
            displayName = "Fridge",
            currentLevel = 1
        };
        fridge.levels.Add(new UpgradeLevel("Base", "Food restores x1.2", 0, 1.2f));
        fridge.levels.Add(new UpgradeLevel("Good", "Food restores x1.5", 600, 1.5f));
        fridge.levels.Add(new UpgradeLevel("Premium", "Food restores x2.0", 1500, 2.0f));
        upgrades.Add(fridge);

        // --- Computer/TV: +15/+25/+40 joy per session ---
        HomeUpgrade tv = new HomeUpgrade
        {
            upgradeType = UpgradeType.TV,
            displayName = "Computer"
        };
        tv.levels.Add(new UpgradeLevel("Base", "+15 joy per session", 200, 15f));
        tv.levels.Add(new UpgradeLevel("Good", "+25 joy per session", 700, 25f));
        tv.levels.Add(new UpgradeLevel("Premium", "+40 joy per session", 2000, 40f));
        upgrades.Add(tv);

        // --- Plant: joy decays 10%/25%/40% slower ---
        HomeUpgrade plant = new HomeUpgrade
        {
            upgradeType = UpgradeType.Plant,
            displayName = "Plant"
        };
        plant.levels.Add(new UpgradeLevel("Base", "Joy decays 10% slower", 150, 0.9f));
        plant.levels.Add(new UpgradeLevel("Good", "Joy decays 25% slower", 400, 0.75f));
        plant.levels.Add(new UpgradeLevel("Premium", "Joy decays 40% slower", 900, 0.6f));
        upgrades.Add(plant);

        // --- Painting: +3/+7/+12 joy per sleep ---
        HomeUpgrade painting = new HomeUpgrade
        {
            upgradeType = UpgradeType.Painting,
            displayName = "Painting"
        };
        painting.levels.Add(new UpgradeLevel("Base", "+3 joy per sleep", 200, 3f));
        painting.levels.Add(new UpgradeLevel("Good", "+7 joy per sleep", 600, 7f));
        painting.levels.Add(new UpgradeLevel("Premium", "+12 joy per sleep", 1200, 12f));
        upgrades.Add(painting);

        // --- Humidifier: energy decays 10%/20%/35% slower ---
        HomeUpgrade humidifier = new HomeUpgrade
        {
            upgradeType = UpgradeType.Humidifier,
            displayName = "Pet"
        };
        humidifier.levels.Add(new UpgradeLevel("Base", "Energy decays 10% slower", 250, 0.9f));
        humidifier.levels.Add(new UpgradeLevel("Good", "Energy decays 20% slower", 600, 0.8f));
        humidifier.levels.Add(new UpgradeLevel("Premium", "Energy decays 35% slower", 1300, 0.65f));
        upgrades.Add(humidifier);
    }

    public bool TryUpgrade(UpgradeType type)
    {
        HomeUpgrade upgrade = GetUpgrade(type);
        if (upgrade == null || upgrade.IsMaxLevel) return false;

        UpgradeLevel next = upgrade.GetNextLevel();
        if (next == null) return false;

        // The level only advances when SpendMoney returns true.
        if (!PlayerStats.Instance.SpendMoney(next.price))
        {
            Debug.Log("Not enough money to upgrade: " + upgrade.displayName);
            return false;
        }

        upgrade.currentLevel++;
        Debug.Log($"Upgraded: {upgrade.displayName} to level {upgrade.currentLevel}");

        // With no HomeVisualManager in the scene, the level still rises but nothing redraws.
        HomeVisualManager.Instance?.RefreshAll();


        return true;
    }

    // --- Stat getters ---

    public float GetBedEnergyPerHour() => GetBonus(UpgradeType.Bed, 12f);

    public float GetFoodMultiplier() => GetBonus(UpgradeType.Fridge, 1f);

    /// <summary>
    /// Fallbacks apply only while an upgrade is missing or at level 0. An unbought TV gives 5 joy,
    /// and buying Base raises it to 15.
    /// </summary>
    public float GetTVJoyBonus() => GetBonus(UpgradeType.TV, 5f);

    public float GetJoyDecayMultiplier() => GetBonus(UpgradeType.Plant, 1f);

    public float GetPaintingJoyPerSleep() => GetBonus(UpgradeType.Painting, 0f);

    public float GetEnergyDecayMultiplier() => GetBonus(UpgradeType.Humidifier, 1f);

    // --- Reset ---

    public void ResetUpgrades()
    {
        // This puts every object back to the same starting level that InitializeUpgrades assigns.
        foreach (HomeUpgrade u in upgrades)
        {
            // Bed and Fridge start at level 1 (free Base) — all others start at 0
            u.currentLevel = (u.upgradeType == UpgradeType.Bed || 
                              u.upgradeType == UpgradeType.Fridge) ? 1 : 0;
        }
        HomeVisualManager.Instance?.RefreshAll();
    }
    // --- Save/Load ---

    public void SaveUpgrades(GameData data)
    {
        // Entry i is the level of upgrades[i], in list order rather than enum order.
        data.upgradelevels = upgrades.Select(u => u.currentLevel).ToArray();
    }

    public void LoadUpgrades(GameData data)
    {
        if (data.upgradelevels == null) return;
        // The loop stops at the shorter of the two. Upgrades beyond the saved array keep their
        // current level, and extra saved entries are ignored.
        for (int i = 0; i < upgrades.Count && i < data.upgradelevels.Length; i++)
        {
            upgrades[i].currentLevel = data.upgradelevels[i];
        }
    }
    

    // --- Helpers ---

    public HomeUpgrade GetUpgrade(UpgradeType type)
    {
        // Returns the first entry with this type, or null if there is none.
        return upgrades.Find(u => u.upgradeType == type);
    }

    private float GetBonus(UpgradeType type, float defaultValue)
    {
        HomeUpgrade upgrade = GetUpgrade(type);
        // The level-0 check keeps GetCurrentBonus from returning 0 and lets each getter supply its
        // own neutral value, such as 1 for the multipliers.
        if (upgrade == null || upgrade.currentLevel == 0) return defaultValue;
        return upgrade.GetCurrentBonus();
    }
}
