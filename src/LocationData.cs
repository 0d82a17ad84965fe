/*
 * Describes a destination by display name and scene name, plus what it costs to travel there by
 * each of four modes. Each TravelCost bundles time, money, food, energy and joy amounts, and the
 * Serializable fields let these defaults be edited per location.
 */
using UnityEngine;
using System;

[Serializable]
public class TravelCost
{
    public float timeCost;
    public float moneyCost;
    public float foodCost;
    public float energyCost;
    public float joyCost;

    public TravelCost(float time, float money, float food, float energy, float joy)
    {
        timeCost = time;
        moneyCost = money;
        foodCost = food;
        energyCost = energy;
        joyCost = joy;
    }
}

[Serializable]
public class LocationData
{
    public string locationName;
    public string sceneName;

    [Header("Travel Costs")]
    public TravelCost walk = new TravelCost(2f, 0f, 10f, 15f, 5f);
    public TravelCost bike = new TravelCost(1f, 5f, 5f, 10f, 0f);
    public TravelCost bus = new TravelCost(0.5f, 15f, 0f, 5f, -5f);
    public TravelCost taxi = new TravelCost(0.2f, 40f, 0f, 0f, 5f);

    /// <summary>
    /// Matches the mode string exactly and case-sensitively; any other value, including null or
    /// "Walk", falls through to the walk cost instead of throwing.
    /// </summary>
    public TravelCost GetTravelCost(string type)
    {
        switch (type)
        {
            case "walk": return walk;
            case "bike": return bike;
            case "bus": return bus;
            case "taxi": return taxi;
            default: return walk;
        }
    }
}
