/*
 * Keeps one persistent instance that writes the game state to a single JSON file in the persistent
 * data folder and reads it back. Save first fills currentData with the active scene name, the
 * player's position and the state of each manager that is present, then serialises it. Load parses
 * the file, replaces currentData and hands it to each present manager in the same order Save
 * collected it. GameData is the flat shape of that file. File and parse errors are logged rather
 * than thrown.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class GameData
{
    // Player info
    public string sceneName;
    public float  playerX;
    public float  playerY;
    public float  playTime;

    // Player stats
    public float joy;
    public float energy;
    public float food;
    public float health;
    public float money;
    public float totalDebt;

    // Time
    public int   currentDay;
    public float currentHour;

    // Bandits
    public int daysUntilBandits;

    // Perks
    public int   perkPoints;
    public bool  banditsPending;

    // Weekly quota
    public float weeklyQuota;
    public int   weekNumber;
    public float quotaGrowthPerWeek;

    // Upgrades
    public int[] upgradelevels;

    // Food inventory
    public string[] foodNames;
    public int[]    foodCounts;

    // Perk inventory
    public int[] unlockedPerks;
}

public class SaveSystem : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys itself.
    /// </summary>
    public static SaveSystem Instance;
    public GameData currentData = new GameData();
    /// <summary>
    /// Set by Load: when the saved scene loads, the player goes back to the saved position.
    /// </summary>
    public bool restorePosition;
    private string savePath;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Survives scene loads, so currentData and restorePosition are still there once the
            // loaded scene starts.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // There is one fixed file, so each Save overwrites the previous one.
        savePath = Application.persistentDataPath + "/save.json";
    }

    // ── Capture ───────────────────────────────────────────────────

    public void CaptureGameState(Transform playerTransform = null)
    {
        // Scene
        currentData.sceneName = UnityEngine.SceneManagement.SceneManager
                                    .GetActiveScene().name;

        // Player position
        if (playerTransform != null)
        {
            // Only x and y are stored. Without a transform, the coordinates from the last capture
            // or load stay in currentData.
            currentData.playerX = playerTransform.position.x;
            currentData.playerY = playerTransform.position.y;
        }

        // Let each manager save itself into the data
        if (PlayerStats.Instance   != null) PlayerStats.Instance.SaveStats(currentData);
        // A missing manager is skipped, so its fields keep whatever currentData already held.
        if (HomeUpgradeManager.Instance != null) HomeUpgradeManager.Instance.SaveUpgrades(currentData);
        if (PerkManager.Instance   != null) PerkManager.Instance.SavePerks(currentData);
        if (FoodInventory.Instance != null) FoodInventory.Instance.SaveInventory(currentData);
    }

    // ── Save ──────────────────────────────────────────────────────

    public void Save(Transform playerTransform = null)
    {
        CaptureGameState(playerTransform);
        try
        {
            // The true argument pretty-prints the JSON.
            string json = JsonUtility.ToJson(currentData, true);
            File.WriteAllText(savePath, json);
            Debug.Log("Saved: " + savePath);
        }
        catch (System.Exception e)
        {
            // A failed write is only logged, and currentData still holds the freshly captured
            // state.
            Debug.LogError("Save failed: " + e.Message);
        }
    }

    // ── Load ──────────────────────────────────────────────────────

    // returns true if load succeeded
    public bool Load()
    {
        // Returning false here leaves currentData and restorePosition unchanged.
        if (!File.Exists(savePath))
        {
            Debug.Log("Save file not found");
            return false;
        }

        string json;
        GameData data;
        try
        {
            json = File.ReadAllText(savePath);
            // Damaged JSON fails the load like an unreadable file. Fields missing from the file
            // take default values.
            data = JsonUtility.FromJson<GameData>(json);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Load failed: " + e.Message);
            return false;
        }
        // An empty file parses to no data; currentData is kept.
        if (data == null) return false;

        currentData = data;
        // This is set only after a successful parse, so a failed load never triggers a position
        // restore.
        restorePosition = true;

        // A manager absent now misses the loaded values, but they remain in currentData.
        if (PlayerStats.Instance   != null) PlayerStats.Instance.LoadStats(currentData);
        if (HomeUpgradeManager.Instance != null) HomeUpgradeManager.Instance.LoadUpgrades(currentData);
        if (PerkManager.Instance   != null) PerkManager.Instance.LoadPerks(currentData);
        if (FoodInventory.Instance != null) FoodInventory.Instance.LoadInventory(currentData);

        Debug.Log("Loaded!");

        return true;
    }

    public bool SaveExists()
    {
        return File.Exists(savePath);
    }

    /// <summary>
    /// Does nothing when no file exists, and the data in memory is not reset.
    /// </summary>
    public void DeleteSave()
    {
        if (File.Exists(savePath))
            File.Delete(savePath);
    }
}
