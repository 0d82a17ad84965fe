/*
 * One row of the home upgrade shop: Setup binds it to a HomeUpgrade and the controller, Refresh
 * shows the current level, the next level's price and whether the player can afford it, and a
 * click asks HomeUpgradeManager to upgrade and tells the controller on success.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeShopItem : MonoBehaviour
{
    [Header("UI")]
    public TMP_Text nameText;
    public TMP_Text currentLevelText;
    public TMP_Text nextBonusText;
    public TMP_Text priceText;
    public Button upgradeButton;

    
    private HomeUpgrade upgrade;
    private UpgradeShopController shopController;

    public void Setup(HomeUpgrade upgradeData, UpgradeShopController controller)
    {
        upgrade = upgradeData;
        shopController = controller;
        Refresh();

        
        // Turning off Inspector-assigned listeners and removing runtime ones leaves
        // OnUpgradeClicked as the only handler, even when Setup is called again.
        for (int i = upgradeButton.onClick.GetPersistentEventCount() - 1; i >= 0; i--)
        {
            upgradeButton.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
        }
        upgradeButton.onClick.RemoveAllListeners();
        upgradeButton.onClick.AddListener(OnUpgradeClicked);
    }

    private void Refresh()
    {
        nameText.text = upgrade.displayName;

        if (upgrade.currentLevel == 0)
            currentLevelText.text = "None";
        else
        {
            // Levels are one-based while the list is zero-based; the clamp keeps the index in
            // range, so level 3 with two levels shows levels[1].
            int idx = Mathf.Clamp(upgrade.currentLevel - 1, 0, upgrade.levels.Count - 1);
            currentLevelText.text = upgrade.levels[idx].levelName;
        }

        if (upgrade.IsMaxLevel)
        {
            nextBonusText.text = "Maximum level";
            priceText.text = "MAX";
            upgradeButton.interactable = false;
            return;
        }

        UpgradeLevel next = upgrade.GetNextLevel();
        nextBonusText.text = next.description;
        priceText.text = next.price + "$";

        // The button is disabled when PlayerStats is missing or money is below the price.
        bool canAfford = PlayerStats.Instance != null && PlayerStats.Instance.money >= next.price;
        upgradeButton.interactable = canAfford;
    }

    public void OnUpgradeClicked()
    {
        if (HomeUpgradeManager.Instance == null) return;

        // The row does not refresh itself here; on success it leaves that to the controller.
        bool success = HomeUpgradeManager.Instance.TryUpgrade(upgrade.upgradeType);
        if (success)
            shopController.OnUpgradePurchased();
    }
}
