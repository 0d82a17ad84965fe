/*
 * Shows one food row in the fridge and handles eating it. The fridge controller calls Setup with
 * the item and its count. RefreshStats shows each stat multiplied by the home upgrade multiplier.
 * The eat button applies those same multiplied amounts to the player, removes one of the item from
 * the inventory, and asks the fridge to refresh its list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FoodUIItem : MonoBehaviour
{
    public TMP_Text foodNameText;
    public TMP_Text countText;
    public Button eatButton;
    public Image foodIconImage;
    public Image foodStatIcon;
    public Image energyStatIcon;
    public Image joyStatIcon;
    public Sprite foodStatSprite;
    public Sprite energyStatSprite;
    public Sprite joyStatSprite;
    public TMP_Text foodStatText;
    public TMP_Text energyStatText;
    public TMP_Text joyStatText;

    /// <summary>
    /// Name supplied by the caller and used as the inventory key when eating, kept apart from the
    /// item's display name.
    /// </summary>
    private string foodName;
    private FoodItem foodItem;
    private FridgeController fridgeController;

    public void Setup(string name, FoodItem item, int count, FridgeController controller)
    {
        foodName = name;
        foodItem = item;
        fridgeController = controller;

        foodNameText.text = item.foodName;
        
        if (countText != null)
            countText.text = "x" + count;
        
        if (foodIconImage != null)
        {
            foodIconImage.sprite = item.icon;
            // A missing icon hides the image instead of showing an empty one.
            foodIconImage.gameObject.SetActive(item.icon != null);
        }

        RefreshStats();

        // Clearing first stops a reused row from eating several times per click after repeated
        // Setup calls.
        eatButton.onClick.RemoveAllListeners();
        eatButton.onClick.AddListener(EatFood);
    }

    void RefreshStats()
    {
        // With a multiplier of 1.5, Pizza shows +63 food and +27 energy, and its joy of 0 stays
        // hidden.
        float mul = GetFoodMultiplier();
        SetStat(foodStatIcon,   foodStatSprite,   foodStatText,   foodItem.foodRestore   * mul);
        SetStat(energyStatIcon, energyStatSprite, energyStatText, foodItem.energyRestore * mul);
        SetStat(joyStatIcon,    joyStatSprite,    joyStatText,    foodItem.joyRestore    * mul);
    }

    void EatFood()
    {
        // Without player stats or an inventory, nothing happens, not even the sound.
        if (PlayerStats.Instance == null) return;
        if (FoodInventory.Instance == null) return;

        AudioManager.Instance?.PlaySFX(AudioManager.Instance.fridgeEat);

        // The multiplier is read again here, so the amounts added match the upgrade level at the
        // moment of eating.
        float mul = GetFoodMultiplier();
        PlayerStats.Instance.AddFood(foodItem.foodRestore * mul);
        PlayerStats.Instance.AddEnergy(foodItem.energyRestore * mul);
        PlayerStats.Instance.AddJoy(foodItem.joyRestore * mul);

        FoodInventory.Instance.RemoveFood(foodName);
        fridgeController.RefreshFoodList();
    }

    float GetFoodMultiplier()
    {
        // Falls back to 1, which gives the plain values, when no upgrade manager exists.
        return HomeUpgradeManager.Instance != null ? HomeUpgradeManager.Instance.GetFoodMultiplier() : 1f;
    }

    void SetStat(Image icon, Sprite sprite, TMP_Text text, float value)
    {
        // Only positive stats are shown, and a zero or negative stat hides both its icon and its
        // text.
        bool has = value > 0f;
        
        if (icon != null)
        {
            icon.gameObject.SetActive(has);
            if (has && sprite != null)
                icon.sprite = sprite;
        }
        
        if (text != null)
        {
            text.gameObject.SetActive(has);
            // Shown as a whole number with a plus sign, for example +63.
            if (has)
                text.text = $"+{value:F0}";
        }
    }
}
