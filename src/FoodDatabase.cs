/*
 * Holds the fixed catalogue of food items in one persistent object and lets other code look items
 * up by name. The catalogue is built once, when the first instance wakes. FoodItem carries each
 * item's name, icon, restore amounts and price, and Copy makes a separate item with the same
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FoodDatabase : MonoBehaviour
{
    public static FoodDatabase Instance;

    public Sprite[] foodSprites;
    public List<FoodItem> allFood = new List<FoodItem>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Only the kept instance fills the list, so a duplicate that is being destroyed leaves
            // the catalogue untouched.
            InitializeFood();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void InitializeFood()
    {
        // Clearing first drops any entries set in the Inspector, so the list holds exactly the six
        // items below.
        allFood.Clear();

        allFood.Add(new FoodItem("Banana",    food: 20, energy: 0,  joy: 0,  cost: 15));
        allFood.Add(new FoodItem("Pepsi",     food: 0,  energy: 30, joy: 10, cost: 30));
        allFood.Add(new FoodItem("Croissant", food: 5,  energy: 0,  joy: 40, cost: 42));
        allFood.Add(new FoodItem("Pizza",     food: 42, energy: 18, joy: 0,  cost: 50));
        allFood.Add(new FoodItem("Cake",      food: 50, energy: 12, joy: 15, cost: 65));
        allFood.Add(new FoodItem("Steak",     food: 75, energy: 28, joy: 25, cost: 130));
        
        // Sprites pair with items by position, so foodSprites must follow list order. With fewer
        // sprites, the later items keep a null icon, and any extra sprites are ignored.
        for (int i = 0; i < allFood.Count && i < foodSprites.Length; i++)
        {
            allFood[i].icon = foodSprites[i];
        }
    }
    
    public FoodItem GetFoodByName(string name)
    {
        // Names must match exactly, including case; the first match is returned, or null when none
        // matches.
        return allFood.Find(f => f.foodName == name);
    }
}

[Serializable]
public class FoodItem
{
    public string foodName;
    public Sprite icon;
    public float foodRestore;
    public float energyRestore;
    public float joyRestore;
    public int price;

    public FoodItem(string name, float food, float energy, float joy, int cost)
    {
        foodName = name;
        foodRestore = food;
        energyRestore = energy;
        joyRestore = joy;
        price = cost;
    }

    /// <summary>
    /// The copy points to the same sprite, and changing its numbers does not touch the catalogue
    /// entry.
    /// </summary>
    public FoodItem Copy()
    {
        return new FoodItem(foodName, foodRestore, energyRestore, joyRestore, price)
        {
            icon = icon
        };
    }
}
