/*
 * Adds hotkeys, checked every frame in Update, that jump to named scenes or grant the negotiation
 * perks, working only in the editor or in development builds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugCheats : MonoBehaviour
{
    [Header("Scenes")]
    public string houseScene   = "House";
    public string banditScene  = "Bandit";
    public string creditsScene = "Credits";
    public string goodEndingScene = "GoodEnding";
    public string badEndingScene  = "BadEnding";

    void Update()
    {
        // In a release build outside the editor, every key is ignored.
        if (!Debug.isDebugBuild && !Application.isEditor) return;

        // F3 and F4 load their scenes directly and keep the save and time scale, while F5 to F7 go
        // through LoadScene.
        if (Input.GetKeyDown(KeyCode.F4)) SceneManager.LoadScene(houseScene);
        if (Input.GetKeyDown(KeyCode.F3)) SceneManager.LoadScene(banditScene);
        if (Input.GetKeyDown(KeyCode.F8)) UnlockNegotiationPerks();
        if (Input.GetKeyDown(KeyCode.F5)) LoadScene(creditsScene);
        if (Input.GetKeyDown(KeyCode.F6)) LoadScene(goodEndingScene);
        if (Input.GetKeyDown(KeyCode.F7)) LoadScene(badEndingScene);
    }

    void LoadScene(string name)
    {
        // Deletes the save and sets the time scale back to 1 before loading, so a time scale left
        // at zero does not freeze the credits or ending scene.
        SaveSystem.Instance?.DeleteSave();
        Time.timeScale = 1f;
        SceneManager.LoadScene(name);
    }

    void UnlockNegotiationPerks()
    {
        if (PerkManager.Instance == null) return;
        PerkManager.Instance.unlockedPerks.Add(PerkType.BasicNegotiation);
        PerkManager.Instance.unlockedPerks.Add(PerkType.AdvancedNegotiation);
        PerkManager.Instance.unlockedPerks.Add(PerkType.MasterNegotiation);
        // Refreshes the perk tree once all three perks are added, if a tree exists.
        PerkTreeController.Instance?.OnPerkUnlocked();
        Debug.Log("[Debug] Negotiation perks unlocked");
    }
}
