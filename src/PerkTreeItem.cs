/*
 * Drives one perk entry in a perk tree UI. Setup stores the perk type and controller, wires the
 * unlock button and draws the entry. Refresh reads the definition and unlock state from
 * PerkManager and the player's points and money from PlayerStats. A successful unlock click plays
 * a sound and notifies the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PerkTreeItem : MonoBehaviour
{
    public Image iconImage;
    public TMP_Text nameText;
    public TMP_Text descText;
    public TMP_Text costText;
    public Button unlockButton;

    private PerkType perkType;
    private PerkTreeController controller;

    public void Setup(PerkType type, PerkTreeController ctrl)
    {
        perkType = type;
        controller = ctrl;

        // Clearing old listeners first means a reused item that gets Setup again still fires only
        // one unlock attempt per click.
        unlockButton.onClick.RemoveAllListeners();
        unlockButton.onClick.AddListener(OnUnlockClicked);

        AudioManager.AddClickSound(unlockButton);

        Refresh();
    }

    public void Refresh()
    {
        if (PerkManager.Instance == null) return;

        PerkDefinition def = PerkManager.Instance.GetDefinition(perkType);
        if (def == null) return;

        if (iconImage != null)
        {
            iconImage.sprite = def.icon;
            // Hides the image when the definition has no sprite.
            iconImage.enabled = def.icon != null;
        }

        if (nameText) nameText.text = def.displayName;
        if (descText) descText.text = def.description;

        bool unlocked = PerkManager.Instance.IsUnlocked(perkType);
        bool available = PerkManager.Instance.IsAvailable(perkType);
        // Only perk points and money are checked here; timeCost is displayed but not part of this
        // test.
        bool canAfford = PlayerStats.Instance != null && 
                         PlayerStats.Instance.perkPoints >= def.perkPointCost &&
                         PlayerStats.Instance.money >= def.moneyCost;

        if (costText)
        {
            if (unlocked)
            {
                costText.text = "Unlocked";
            }
            else
            {
                costText.text = $"{def.perkPointCost} pts  {def.moneyCost}$  {def.timeCost}h";
            }
        }

        if (unlockButton)
        {
            // All three must hold; for example, an available, affordable perk that is already
            // unlocked stays disabled.
            unlockButton.interactable = available && !unlocked && canAfford;
        }
    }

    private void OnUnlockClicked()
    {
        // The sound and the controller callback run only when TryUnlockPerk reports success.
        if (PerkManager.Instance.TryUnlockPerk(perkType))
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.perkUnlock, 1f);
            controller?.OnPerkUnlocked();
        }
    }
}
