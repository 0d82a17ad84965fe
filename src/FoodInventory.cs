using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton for the fridge: stored foods by name with their counts.
/// </summary>
public class FoodInventory : MonoBehaviour
{
    public static FoodInventory Instance;

    // Insertion order is the order the fridge lists the foods in.
    public Dictionary<string, int>      counts = new Dictionary<string, int>();
    public Dictionary<string, FoodItem> items  = new Dictionary<string, FoodItem>();

    void Awake()
    {
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); }
    }

    public void AddFood(FoodItem item)
    {
        items[item.foodName] = item;
        counts[item.foodName] = counts.TryGetValue(item.foodName, out int n) ? n + 1 : 1;
    }

    /// <summary>
    /// Takes one away; the food is gone when none are left.
    /// </summary>
    public void RemoveFood(string foodName)
    {
        if (!counts.TryGetValue(foodName, out int n)) return;
        if (n > 1) { counts[foodName] = n - 1; return; }
        counts.Remove(foodName);
        items.Remove(foodName);
    }

    public void ResetInventory()
    {
        counts.Clear();
        items.Clear();
    }

    public void SaveInventory(GameData data)
    {
        data.foodNames  = new List<string>(counts.Keys).ToArray();
        data.foodCounts = new List<int>(counts.Values).ToArray();
    }

    /// <summary>
    /// Foods are found again by name in FoodDatabase; names it no longer knows are dropped.
    /// </summary>
    public void LoadInventory(GameData data)
    {
        ResetInventory();
        if (data.foodNames == null || data.foodCounts == null || FoodDatabase.Instance == null) return;
        for (int i = 0; i < data.foodNames.Length && i < data.foodCounts.Length; i++)
        {
            FoodItem item = FoodDatabase.Instance.GetFoodByName(data.foodNames[i]);
            if (item == null || data.foodCounts[i] <= 0) continue;
            items[item.foodName] = item.Copy();
            counts[item.foodName] = data.foodCounts[i];
        }
    }
}
