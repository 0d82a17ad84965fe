using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Perk panel, opened from its object's OnInteract: one PerkTreeItem per perk. Closing ends that
/// object's interaction.
/// </summary>
public class PerkTreeController : MonoBehaviour
{
    public static PerkTreeController Instance;

    [Header("UI")]
    public GameObject perkPanel;
    public Transform itemsContent;
    public PerkTreeItem itemPrefab;   // inactive template item
    public Button closeButton;

    private readonly List<PerkTreeItem> items = new List<PerkTreeItem>();
    private InteractableObject perkCorner;

    void Awake() => Instance = this;

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Start()
    {
        perkPanel.SetActive(false);
        closeButton.onClick.AddListener(ClosePerks);
        AudioManager.AddClickSound(closeButton);
    }

    public void OpenPerks(InteractableObject source)
    {
        perkCorner = source;
        // The items are made once; later openings only refresh them.
        if (items.Count == 0 && PerkManager.Instance != null)
        {
            foreach (PerkDefinition def in PerkManager.Instance.allPerks)
            {
                PerkTreeItem item = Instantiate(itemPrefab, itemsContent);
                item.gameObject.SetActive(true);
                item.Setup(def.type, this);
                items.Add(item);
            }
        }
        perkPanel.SetActive(true);
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.perkOpen);
        OnPerkUnlocked();
    }

    /// <summary>
    /// Points, money and requirements changed, so every item refreshes.
    /// </summary>
    public void OnPerkUnlocked()
    {
        foreach (PerkTreeItem item in items) item.Refresh();
    }

    public void ClosePerks()
    {
        perkPanel.SetActive(false);
        perkCorner?.EndInteraction();
        perkCorner = null;
    }
}
