/*
 * Wires the main menu's four buttons to starting a fresh run, resuming from a save, opening
 * settings or quitting. New game clears the save and resets each manager singleton that exists
 * before loading the intro scene. Continue loads whichever scene the save recorded.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [Header("Buttons")]
    public Button newGameButton;
    public Button continueButton;
    public Button settingsButton;
    public Button quitButton;

    public string newGameSceneName = "Cutscene";
    public string gameSceneName    = "House";

    [Header("References")]
    public SettingsMenu settingsMenu;

    void Start()
    {
        newGameButton.onClick.AddListener(NewGame);
        continueButton.onClick.AddListener(Continue);
        settingsButton.onClick.AddListener(OpenSettings);
        quitButton.onClick.AddListener(Quit);
        AudioManager.AddClickSound(newGameButton);
        AudioManager.AddClickSound(continueButton);
        AudioManager.AddClickSound(settingsButton);
        AudioManager.AddClickSound(quitButton);

        // Continue stays disabled when there is no save system or SaveExists was false at start,
        // so its button cannot reach Continue() without a save.
        continueButton.interactable = SaveSystem.Instance != null && SaveSystem.Instance.SaveExists();
    }

    public void NewGame()
    {
        // Each call uses ?. so a manager missing from this scene is skipped instead of throwing.
        SaveSystem.Instance?.DeleteSave();
        PlayerStats.Instance?.ResetToDefaults();
        PerkManager.Instance?.ResetPerks();
        HomeUpgradeManager.Instance?.ResetUpgrades();
        FoodInventory.Instance?.ResetInventory();
        SceneManager.LoadScene(newGameSceneName);
    }

    public void Continue()
    {
        // If Load returns false nothing happens and the menu stays up.
        if (SaveSystem.Instance != null && SaveSystem.Instance.Load())
        {
            string target = SaveSystem.Instance.currentData.sceneName;
            // A save whose scene name is null or empty falls back to gameSceneName, e.g. "" loads
            // "House".
            if (string.IsNullOrEmpty(target)) target = gameSceneName;
            SceneManager.LoadScene(target);
        }
    }

    public void OpenSettings()
    {
        // The inspector reference wins and SettingsMenu.Instance is the fallback; with neither,
        // the click does nothing.
        SettingsMenu targetSettings = settingsMenu != null ? settingsMenu : SettingsMenu.Instance;
        if (targetSettings == null) return;

        targetSettings.OpenSettings();
    }

    public void Quit()
    {
        Application.Quit();
        // Application.Quit is ignored in the Unity editor, so this log is the only visible sign
        // there.
        Debug.Log("Quit");
    }
}
