using UnityEngine;

// Attach to any visual object in home page
// e.g. bed, fridge, TV, plant, painting, humidifier
public class HomeObjectVisual : MonoBehaviour
{
    [Header("Which upgrade this object belongs to")]
    public UpgradeType upgradeType;

    [Header("Sprites per level (index 0 = level 1, index 1 = level 2, etc)")]
    public Sprite[] levelSprites;
    
    [Header("Hide until purchased (for TV, plant, painting, humidifier)")]
    public bool hiddenUntilPurchased = false;

    private SpriteRenderer sr;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        Refresh();
    }

    public void Refresh()
    {
        // guard — sr might not be set yet if called before Start
        if (sr == null)
            sr = GetComponent<SpriteRenderer>();

        // If this runs before the manager's Awake, nothing changes until a later Refresh.
        if (HomeUpgradeManager.Instance == null) return;

        HomeUpgrade upgrade = HomeUpgradeManager.Instance.GetUpgrade(upgradeType);
        if (upgrade == null) return;

        int level = upgrade.currentLevel;

        // only show hidden objects once purchased
        bool alwaysVisible = upgradeType == UpgradeType.Bed ||
                             upgradeType == UpgradeType.Fridge;

        // Bed and Fridge are forced active even if hiddenUntilPurchased is ticked; other objects
        // without the flag keep whatever active state they already have.
        if (hiddenUntilPurchased && !alwaysVisible)
            gameObject.SetActive(level > 0);
        else if (alwaysVisible)
            gameObject.SetActive(true);

        // change sprite based on level
        if (level > 0 && sr != null && levelSprites != null && levelSprites.Length > 0)
        {
            // Level 1 maps to index 0; levels past the array reuse the last sprite, so 3 levels
            // with 2 sprites shows sprite 1 at level 3. Level 0 leaves the current sprite
            // untouched.
            int index = Mathf.Clamp(level - 1, 0, levelSprites.Length - 1);
            if (levelSprites[index] != null)
                sr.sprite = levelSprites[index];
        }
    }
}
