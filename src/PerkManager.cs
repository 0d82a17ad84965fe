/*
 * Keeps the game's fifteen perks in a singleton that survives scene loads. Awake builds their
 * definitions in a fixed order and pairs them with icons by index. TryUnlockPerk checks
 * prerequisites, charges the player through PlayerStats and records the perk. The getter methods
 * turn the set of unlocked perks into numeric modifiers for other systems. Every method shares the
 * one unlockedPerks set, which SavePerks and LoadPerks convert to and from an int array on
 * GameData; the modifier getters read that set and their own literal numbers, never allPerks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Saves store these as integers, so the order follows InitializePerks and must not change.
/// </summary>
public enum PerkType
{
    BasicBudget, AdvancedBudget, MasterBudget,
    BasicNegotiation, AdvancedNegotiation, MasterNegotiation,
    BasicInvesting, AdvancedInvesting, MasterInvesting,
    BasicTimeManagement, AdvancedTimeManagement, MasterTimeManagement,
    BasicSaving, AdvancedSaving, MasterSaving
}

/// <summary>
/// One perk's data: what unlocking costs, which perks must be unlocked first, and bonusValue, which
/// matches the number the related getter returns but is not read anywhere in this class.
/// </summary>
[System.Serializable]
public class PerkDefinition
{
    public PerkType type;
    public string displayName;
    public string description;
    public int perkPointCost;
    public int moneyCost;
    public float timeCost;
    public PerkType[] requirements;
    public float bonusValue; 
    public Sprite icon;
}

public class PerkManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first PerkManager to run Awake; any later copy is destroyed.
    /// </summary>
    public static PerkManager Instance;

    /// <summary>
    /// The only record of progress: unlocking, saving, loading and every getter read or change this
    /// set directly.
    /// </summary>
    public HashSet<PerkType> unlockedPerks = new HashSet<PerkType>();
    public List<PerkDefinition> allPerks = new List<PerkDefinition>();

    /// <summary>
    /// Entry i is given to allPerks[i], so icons must follow the enum order in which
    /// InitializePerks adds definitions.
    /// </summary>
    [Header("Icons (по порядку: Budget 1-3, Negotiation 1-3, Investing 1-3, TimeManagement 1-3, Saving 1-3)")]
    public Sprite[] perkIcons = new Sprite[15];

    void Awake()
    {
        // Only the first instance is kept and persisted; a duplicate returns before rebuilding
        // definitions, so it never touches the shared list.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Definitions must exist before icons are assigned, since ApplyIcons indexes allPerks.
        InitializePerks();
        ApplyIcons();

    }

    void ApplyIcons()
    {
        // Bounded by both lengths: extra icons are ignored, and perks past the end of perkIcons
        // keep a null icon.
        for (int i = 0; i < allPerks.Count && i < perkIcons.Length; i++)
        {
            allPerks[i].icon = perkIcons[i];
        }
    }

    void InitializePerks()
    {
        // Clearing first keeps a second call from doubling the list.
        allPerks.Clear();

        // Definitions go in enum order, so allPerks[i].type equals (PerkType)i. Each line has
        // three tiers: Basic needs nothing, Advanced needs Basic, Master needs Advanced.
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.BasicBudget,
            displayName = "Budget Basics",
            description = "Food and energy decay 10% slower.",
            perkPointCost = 1,
            moneyCost=60,
            timeCost = 1,
            requirements = new PerkType[] { },
            bonusValue = 0.9f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.AdvancedBudget,
            displayName = "Financial Planning",
            description = "Food and energy decay 20% slower.",
            perkPointCost = 2,
            moneyCost = 180,
            timeCost = 2,
            requirements = new PerkType[] { PerkType.BasicBudget },
            bonusValue = 0.8f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.MasterBudget,
            displayName = "Budget Master",
            description = "Food and energy decay 35% slower. But your slow, careful pace means work earns 15% less.",
            perkPointCost = 3,
            moneyCost = 400,
            timeCost = 3,
            requirements = new PerkType[] { PerkType.AdvancedBudget },
            bonusValue = 0.65f
        });

        allPerks.Add(new PerkDefinition
        {
            type = PerkType.BasicNegotiation,
            displayName = "Negotiation Basics",
            description = "Unlocks the option to ask bandits for a week's extension.",
            perkPointCost = 1,
            moneyCost = 70,
            timeCost = 1,
            requirements = new PerkType[] { },
            bonusValue = 1f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.AdvancedNegotiation,
            displayName = "Art of Bargaining",
            description = "Pay only 50% of the weekly quota instead of 75%.",
            perkPointCost = 2,
            moneyCost = 220,
            timeCost = 2,
            requirements = new PerkType[] { PerkType.BasicNegotiation },
            bonusValue = 0.5f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.MasterNegotiation,
            displayName = "Master Negotiator",
            description = "Unlocks new dialogue options with the bandits. But they grow impatient, debt increases 0.3% every day.",
            perkPointCost = 3,
            moneyCost = 480,
            timeCost = 3,
            requirements = new PerkType[] { PerkType.AdvancedNegotiation },
            bonusValue = 1f
        });

        allPerks.Add(new PerkDefinition
        {
            type = PerkType.BasicInvesting,
            displayName = "Investing Basics",
            description = "Each new day grants +25$ passive income.",
            perkPointCost = 1,
            moneyCost = 80,
            timeCost = 1,
            requirements = new PerkType[] { },
            bonusValue = 25f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.AdvancedInvesting,
            displayName = "Investment Portfolio",
            description = "Passive income +60$ per day.",
            perkPointCost = 2,
            moneyCost = 250,
            timeCost = 2,
            requirements = new PerkType[] { PerkType.BasicInvesting },
            bonusValue = 60f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.MasterInvesting,
            displayName = "Financier",
            description = "Passive income +120$ per day. But the high-maintenance lifestyle costs +30$ in daily expenses.",
            perkPointCost = 3,
            moneyCost = 550,
            timeCost = 3,
            requirements = new PerkType[] { PerkType.AdvancedInvesting },
            bonusValue = 120f
        });

        allPerks.Add(new PerkDefinition
        {
            type = PerkType.BasicTimeManagement,
            displayName = "Time Management",
            description = "Work earns 15% more money.",
            perkPointCost = 1,
            moneyCost = 60,
            timeCost = 1,
            requirements = new PerkType[] { },
            bonusValue = 1.15f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.AdvancedTimeManagement,
            displayName = "Productivity",
            description = "Work earns 25% more money.",
            perkPointCost = 2,
            moneyCost = 200,
            timeCost = 2,
            requirements = new PerkType[] { PerkType.BasicTimeManagement },
            bonusValue = 1.25f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.MasterTimeManagement,
            displayName = "Peak Efficiency",
            description = "Work earns 40% more money. But pushing this hard drains 30% more energy per hour worked.",
            perkPointCost = 3,
            moneyCost = 420,
            timeCost = 3,
            requirements = new PerkType[] { PerkType.AdvancedTimeManagement },
            bonusValue = 1.4f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.BasicSaving,
            displayName = "Saving Basics",
            description = "10% discount at the food shop.",
            perkPointCost = 1,
            moneyCost = 50,
            timeCost = 1,
            requirements = new PerkType[] { },
            bonusValue = 0.9f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.AdvancedSaving,
            displayName = "Smart Shopper",
            description = "20% discount at the food shop.",
            perkPointCost = 2,
            moneyCost = 160,
            timeCost = 2,
            requirements = new PerkType[] { PerkType.BasicSaving },
            bonusValue = 0.8f
        });
        allPerks.Add(new PerkDefinition
        {
            type = PerkType.MasterSaving,
            displayName = "Saving Expert",
            description = "30% discount at the food shop. But penny-pinching takes its toll, joy decays 20% faster.",
            perkPointCost = 3,
            moneyCost = 350,
            timeCost = 3,
            requirements = new PerkType[] { PerkType.AdvancedSaving },
            bonusValue = 0.7f
        });
    }

    /// <summary>
    /// Returns true only when every check passes and the costs are charged. Example: AdvancedBudget
    /// with BasicBudget unlocked, 2 perk points and at least 180 money charges 2 points, 180 money
    /// and 2 time.
    /// </summary>
    public bool TryUnlockPerk(PerkType type)
    {
        if (unlockedPerks.Contains(type)) return false;

        PerkDefinition def = GetDefinition(type);
        if (def == null) return false;

        if (PlayerStats.Instance == null) return false;

        
        // Basic perks have an empty requirements array, so this loop passes at once for them.
        foreach (var req in def.requirements)
        {
            if (!unlockedPerks.Contains(req))
            {
                Debug.Log("Unlock first: " + req);
                return false;
            }
        }

        
        // Points are checked before money so that a point shortfall returns before SpendMoney is
        // called.
        if (PlayerStats.Instance.perkPoints < def.perkPointCost)
        {
            Debug.Log("Not enough perk points!");
            return false;
        }
         // SpendMoney is both the test and the charge, so it is the last gate; a false result
         // returns before points or time are spent.
         if (!PlayerStats.Instance.SpendMoney(def.moneyCost))
         {
            Debug.Log("Not enough money!");
            return false;
         }

        // Reached only after the money charge succeeded; these calls' results are not checked.
        PlayerStats.Instance.SpendPerkPoints(def.perkPointCost);
        PlayerStats.Instance.SpendTime(def.timeCost);

        unlockedPerks.Add(type);
        Debug.Log("Perk unlocked: " + def.displayName);
        return true;
    }

    /// <summary>
    /// Highest tier is tested first, so it wins if several are unlocked: Basic plus Advanced gives
    /// 0.8. The values are literals, so editing bonusValue in InitializePerks does not change them.
    /// </summary>
    public float GetBudgetDecayMultiplier()
    {
        if (unlockedPerks.Contains(PerkType.MasterBudget)) return 0.65f;
        if (unlockedPerks.Contains(PerkType.AdvancedBudget)) return 0.8f;
        if (unlockedPerks.Contains(PerkType.BasicBudget)) return 0.9f;
        return 1f;
    }

    /// <summary>
    /// Only AdvancedNegotiation is tested; holding MasterNegotiation alone still returns 0.75,
    /// though TryUnlockPerk cannot grant Master without Advanced.
    /// </summary>
    public float GetNegotiationFraction()
    {
        if (unlockedPerks.Contains(PerkType.AdvancedNegotiation)) return 0.50f;
        return 0.75f;
    }

    public bool HasMasterNegotiation()
    {
        return unlockedPerks.Contains(PerkType.MasterNegotiation);
    }

    public bool HasBasicNegotiation()
    {
        return unlockedPerks.Contains(PerkType.BasicNegotiation);
    }

    /// <summary>
    /// Returns a flat daily amount from the highest investing tier; tiers do not add, so Master
    /// with Advanced gives 120, not 180.
    /// </summary>
    public float GetPassiveIncome()
    {
        if (unlockedPerks.Contains(PerkType.MasterInvesting)) return 120f;
        if (unlockedPerks.Contains(PerkType.AdvancedInvesting)) return 60f;
        if (unlockedPerks.Contains(PerkType.BasicInvesting)) return 25f;
        return 0f;
    }
    public float GetWorkMoneyMultiplier()
    {
        if (unlockedPerks.Contains(PerkType.MasterTimeManagement)) return 1.4f;
        if (unlockedPerks.Contains(PerkType.AdvancedTimeManagement)) return 1.25f;
        if (unlockedPerks.Contains(PerkType.BasicTimeManagement)) return 1.15f;
        return 1f;
    }
    public float GetShopDiscountMultiplier()
    {
        if (unlockedPerks.Contains(PerkType.MasterSaving)) return 0.7f;
        if (unlockedPerks.Contains(PerkType.AdvancedSaving)) return 0.8f;
        if (unlockedPerks.Contains(PerkType.BasicSaving)) return 0.9f;
        return 1f;
    }
    /// <summary>
    /// The penalty getters test only the Master tier of their line and return the neutral value (1
    /// or 0) otherwise.
    /// </summary>
    public float GetWorkEnergyPenaltyMultiplier()
    {
        if (!unlockedPerks.Contains(PerkType.MasterTimeManagement)) return 1f;
        return 1.3f;
    }

    public float GetBudgetWorkPenaltyMultiplier()
    {
        if (!unlockedPerks.Contains(PerkType.MasterBudget)) return 1f;
        return 0.85f;
    }

    public float GetInvestingDailyExpensePenalty()
    {
        if (!unlockedPerks.Contains(PerkType.MasterInvesting)) return 0f;
        return 30f;
    }

    public float GetSavingJoyDecayPenaltyMultiplier()
    {
        if (!unlockedPerks.Contains(PerkType.MasterSaving)) return 1f;
        return 1.20f;
    }

    /// <summary>
    /// Clears only the unlocked set; the definitions and icons stay.
    /// </summary>
    public void ResetPerks()
    {
        unlockedPerks.Clear();
    }

    /// <summary>
    /// Stores each perk as its enum integer, in the HashSet's iteration order, which is not sorted.
    /// </summary>
    public void SavePerks(GameData data)
    {
        data.unlockedPerks = unlockedPerks.Select(p => (int)p).ToArray();
    }

    /// <summary>
    /// Replaces rather than merges: the set is emptied first, and a null array leaves no perks
    /// unlocked. Repeated integers collapse into one entry, and no range check is made on the cast.
    /// </summary>
    public void LoadPerks(GameData data)
    {
        unlockedPerks.Clear();
        if (data.unlockedPerks == null) return;
        foreach (int p in data.unlockedPerks)
            unlockedPerks.Add((PerkType)p);
    }

    /// <summary>
    /// Linear search over allPerks; returns null when no definition has that type.
    /// </summary>
    public PerkDefinition GetDefinition(PerkType type)
    {
        return allPerks.Find(p => p.type == type);
    }

    public bool IsUnlocked(PerkType type)
    {
        return unlockedPerks.Contains(type);
    }

    /// <summary>
    /// Applies the same unlocked and prerequisite checks as TryUnlockPerk but ignores points,
    /// money, time and PlayerStats, so true here does not mean an unlock will succeed.
    /// </summary>
    public bool IsAvailable(PerkType type)
    {
        if (IsUnlocked(type)) return false;
        PerkDefinition def = GetDefinition(type);
        if (def == null) return false;
        foreach (var req in def.requirements)
        {
            if (!IsUnlocked(req)) return false;
        }
        return true;
    }
}
