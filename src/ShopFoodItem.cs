/*
 * Drives one row of the shop. Setup binds a food item and the owning shop, fills the name, icon
 * and stat labels, shows the price, and enables the buy button only when the player can pay. The
 * perk discount multiplier, or 1 without a PerkManager, scales the price for display, purchase and
 * affordability alike. A purchase spends money, adds Copy() of the item to the food inventory and
 * notifies the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopFoodItem : MonoBehaviour
{
    public TMP_Text foodNameText;
    public TMP_Text priceText;
    public Button buyButton;

    public Image foodIconImage;
    public Image   foodStatIcon;
    public Image   energyStatIcon;
    public Image   joyStatIcon;
    public TMP_Text foodStatText;
    public TMP_Text energyStatText;
    public TMP_Text joyStatText;

    private FoodItem    foodItem;
    private ShopController shopController;

    public void Setup(FoodItem item, ShopController controller)
    {
        foodItem       = item;
        shopController = controller;

        foodNameText.text = item.foodName;

        if (foodIconImage != null)
        {
            foodIconImage.sprite = item.icon;
            foodIconImage.gameObject.SetActive(item.icon != null);
        }

        SetStat(foodStatIcon,   foodStatText,   item.foodRestore);
        SetStat(energyStatIcon, energyStatText, item.energyRestore);
        SetStat(joyStatIcon,    joyStatText,    item.joyRestore);

        RefreshPrice();

        // Clearing first stops repeated Setup calls from attaching BuyFood more than once, which
        // would charge several times per click.
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(BuyFood);

        UpdateButtonState();
    }

    private float GetFinalPriceMultiplier()
    {
        if (PerkManager.Instance == null) return 1f;
        return PerkManager.Instance.GetShopDiscountMultiplier();
    }

    private void RefreshPrice()
    {
        float multiplier    = GetFinalPriceMultiplier();
        float discountedPrice = foodItem.price * multiplier;

        // Example: a price of 12 with multiplier 0.9 shows "<s>12$</s> 11$", because F0 rounds
        // 10.8 for display while BuyFood spends the unrounded 10.8.
        if (multiplier < 1f)
            priceText.text = $"<s>{foodItem.price}$</s> {discountedPrice:F0}$";
        else
            priceText.text = foodItem.price + "$";
    }

    private void BuyFood()
    {
        if (PlayerStats.Instance == null) return;

        float finalPrice = foodItem.price * GetFinalPriceMultiplier();

        if (PlayerStats.Instance.SpendMoney(finalPrice))
        {
            FoodInventory.Instance.AddFood(foodItem.Copy());
            shopController.OnPurchase();
            Debug.Log("Purchased: " + foodItem.foodName + " for " + finalPrice + "$");
        }
        else
        {
            Debug.Log("Not enough money!");
        }

        UpdateButtonState();
    }

    private void UpdateButtonState()
    {
        // Without PlayerStats the button keeps whatever interactable state it already had.
        if (PlayerStats.Instance == null) return;

        float finalPrice = foodItem.price * GetFinalPriceMultiplier();
        buyButton.interactable = PlayerStats.Instance.money >= finalPrice;
    }

    public void RefreshAffordability() => UpdateButtonState();

    private void SetStat(Image icon, TMP_Text text, float value)
    {
        // Zero or negative restores hide the icon and label; a value of 5 shows "+5".
        bool active = value > 0f;
        if (icon != null) icon.gameObject.SetActive(active);
        if (text != null)
        {
            text.gameObject.SetActive(active);
            if (active) text.text = $"+{value}";
        }
    }
}
