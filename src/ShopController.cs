using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Food shop panel, opened from the counter's OnInteract: one ShopFoodItem row per FoodDatabase
/// food. Closing ends the counter's interaction.
/// </summary>
public class ShopController : MonoBehaviour
{
    [Header("UI")]
    public GameObject shopPanel;
    public Transform itemsContent;
    public ShopFoodItem itemPrefab;   // inactive template row
    public Button closeButton;

    private readonly List<ShopFoodItem> rows = new List<ShopFoodItem>();
    private InteractableObject counter;

    void Start()
    {
        shopPanel.SetActive(false);
        closeButton.onClick.AddListener(CloseShop);
        AudioManager.AddClickSound(closeButton);
    }

    public void OpenShop(InteractableObject source)
    {
        counter = source;
        foreach (ShopFoodItem row in rows) Destroy(row.gameObject);
        rows.Clear();
        foreach (FoodItem food in FoodDatabase.Instance.allFood)
        {
            ShopFoodItem row = Instantiate(itemPrefab, itemsContent);
            row.gameObject.SetActive(true);
            row.Setup(food, this);
            rows.Add(row);
        }
        shopPanel.SetActive(true);
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.shopOpen);
    }

    /// <summary>
    /// Money changed, so every row checks again whether the player can afford it.
    /// </summary>
    public void OnPurchase()
    {
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.shopBuy);
        foreach (ShopFoodItem row in rows) row.RefreshAffordability();
    }

    public void CloseShop()
    {
        shopPanel.SetActive(false);
        counter?.EndInteraction();
        counter = null;
    }
}
