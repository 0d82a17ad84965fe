using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade shop panel: one UpgradeShopItem row per HomeUpgradeManager upgrade. It opens when the
/// shop worker's talk ends on the OpenShop outcome.
/// </summary>
public class UpgradeShopController : MonoBehaviour
{
    [Header("UI")]
    public GameObject shopPanel;
    public Transform itemsContent;
    public UpgradeShopItem itemPrefab;   // inactive template row
    public Button closeButton;

    private readonly List<UpgradeShopItem> rows = new List<UpgradeShopItem>();

    void Start()
    {
        shopPanel.SetActive(false);
        closeButton.onClick.AddListener(() => shopPanel.SetActive(false));
        AudioManager.AddClickSound(closeButton);

        if (DialogueUIController.Instance != null)
            DialogueUIController.Instance.OnDialogueFinished += OnDialogueFinished;
    }

    void OnDestroy()
    {
        // The dialogue window outlives this scene, so the listener must not.
        if (DialogueUIController.Instance != null)
            DialogueUIController.Instance.OnDialogueFinished -= OnDialogueFinished;
    }

    void OnDialogueFinished(DialogueOutcome outcome, DialogueNode node)
    {
        if (outcome == DialogueOutcome.OpenShop) OpenShop();
    }

    public void OpenShop()
    {
        shopPanel.SetActive(true);
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.upgradeShopOpen);
        BuildRows();
    }

    /// <summary>
    /// Levels and money changed, so every row is set up again.
    /// </summary>
    public void OnUpgradePurchased()
    {
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.upgradeShopBuy);
        BuildRows();
    }

    void BuildRows()
    {
        foreach (UpgradeShopItem row in rows) Destroy(row.gameObject);
        rows.Clear();
        if (HomeUpgradeManager.Instance == null) return;
        foreach (HomeUpgrade upgrade in HomeUpgradeManager.Instance.upgrades)
        {
            UpgradeShopItem row = Instantiate(itemPrefab, itemsContent);
            row.gameObject.SetActive(true);
            row.Setup(upgrade, this);
            rows.Add(row);
        }
    }
}
