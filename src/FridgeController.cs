/*
 * Shows what the fridge holds. OpenFridge remembers the object that opened it, shows the panel and
 * rebuilds the rows from FoodInventory, one activated copy of the template for each food, in the
 * inventory's order. CloseFridge hides the panel and ends that object's interaction. Start must
 * run first, to hide the panel and wire the close button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fridge panel, opened from the fridge's OnInteract: one FoodUIItem row per stored food with its
/// count. Closing ends the fridge's interaction.
/// </summary>
public class FridgeController : MonoBehaviour
{
    [Header("UI")]
    public GameObject fridgePanel;
    public Transform itemsContent;
    public FoodUIItem itemPrefab;     // inactive template row
    public Button closeButton;

    private readonly List<FoodUIItem> rows = new List<FoodUIItem>();
    private InteractableObject fridge;

    void Start()
    {
        fridgePanel.SetActive(false);
        closeButton.onClick.AddListener(CloseFridge);
        AudioManager.AddClickSound(closeButton);
    }

    public void OpenFridge(InteractableObject source)
    {
        fridge = source;
        fridgePanel.SetActive(true);
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.fridgeOpen);
        RefreshFoodList();
    }

    public void RefreshFoodList()
    {
        // The old rows are destroyed first, so a refresh never leaves rows behind for foods that
        // are gone.
        foreach (FoodUIItem row in rows) Destroy(row.gameObject);
        rows.Clear();
        if (FoodInventory.Instance == null) return;
        foreach (var stored in FoodInventory.Instance.counts)
        {
            FoodUIItem row = Instantiate(itemPrefab, itemsContent);
            // Copies of the inactive template start inactive, so each one is switched on.
            row.gameObject.SetActive(true);
            row.Setup(stored.Key, FoodInventory.Instance.items[stored.Key], stored.Value, this);
            rows.Add(row);
        }
    }

    public void CloseFridge()
    {
        fridgePanel.SetActive(false);
        // fridge is null when the panel was never opened through OpenFridge, and then no
        // interaction is ended.
        fridge?.EndInteraction();
        fridge = null;
    }
}
