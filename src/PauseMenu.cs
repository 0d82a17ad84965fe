/*
 * Keeps one pause menu alive across scene loads, toggled by Escape, that freezes scaled game time
 * and offers resume, settings, save-and-return and quit. Escape first closes an open settings menu
 * and is ignored while a random event or dialogue panel is showing. isPaused is tracked apart from
 * the panel's visibility, so the panel can be hidden while settings are open and restored when
 * they close. Returning to the main menu and quitting both restore normal time and save the
 * player's transform first.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances destroy themselves.
    /// </summary>
    public static PauseMenu Instance;

    [Header("Scene Settings")]
    public string mainMenuSceneName = "Menu";

    [Header("Panels")]
    public GameObject pausePanel;

    [Header("Pause Buttons")]
    public Button resumeButton;
    public Button settingsButton;
    public Button saveAndMainMenuButton;
    public Button quitButton;

    [Header("Player")]
    public Transform playerTransform;

    private bool isPaused = false;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // The enclosing Canvas is kept alive instead of this object alone, so the panel and
            // buttons it holds persist with it.
            GameObject rootToPersist = GetComponentInParent<Canvas>() != null
                ? GetComponentInParent<Canvas>().gameObject
                : gameObject;

            DontDestroyOnLoad(rootToPersist);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The panel starts hidden, matching isPaused being false.
        pausePanel.SetActive(false);

        resumeButton.onClick.AddListener(Resume);
        settingsButton.onClick.AddListener(OpenSettings);
        saveAndMainMenuButton.onClick.AddListener(SaveAndGoToMainMenu);
        quitButton.onClick.AddListener(QuitGame);
        AudioManager.AddClickSound(resumeButton);
        AudioManager.AddClickSound(settingsButton);
        AudioManager.AddClickSound(saveAndMainMenuButton);
        AudioManager.AddClickSound(quitButton);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Order matters: an open settings menu swallows Escape before the pause toggle, and an
            // open event or dialogue blocks it entirely.
            if (SettingsMenu.Instance != null && SettingsMenu.Instance.IsOpen()) { CloseSettings(); return; }
            if (RandomEventUIController.Instance != null && RandomEventUIController.Instance.IsShowing()) return;
            if (DialogueUIController.Instance != null &&
                DialogueUIController.Instance.dialoguePanel != null &&
                DialogueUIController.Instance.dialoguePanel.activeSelf) return;

            if (isPaused) Resume();
            else Pause();
        }
    }

    public bool IsPaused() => isPaused;

    public void Pause()
    {
        // Closes settings first so only the pause panel is shown.
        if (SettingsMenu.Instance != null && SettingsMenu.Instance.IsOpen())
            SettingsMenu.Instance.CloseSettings();

        pausePanel.SetActive(true);
        // A timeScale of 0 stops scaled time, but Update still runs, so Escape can still resume.
        Time.timeScale = 0f;
        isPaused = true;
    }

    public void Resume()
    {
        pausePanel.SetActive(false);

        // Settings are closed on resume as well, so they cannot stay open over unpaused play.
        if (SettingsMenu.Instance != null && SettingsMenu.Instance.IsOpen())
            SettingsMenu.Instance.CloseSettings();

        Time.timeScale = 1f;
        isPaused = false;
    }

    public void OpenSettings()
    {
        // Only the panel is hidden; isPaused and timeScale stay set, so the game remains frozen
        // and CloseSettings can show the panel again.
        pausePanel.SetActive(false);

        if (SettingsMenu.Instance != null)
            SettingsMenu.Instance.OpenSettings();
    }

    /// <summary>Opens SettingsMenu directly — for use from menus that don't own a pause panel.</summary>
    public void OpenSettingsDirect()
    {
        if (SettingsMenu.Instance != null)
            SettingsMenu.Instance.OpenSettings();
    }

    public void CloseSettings()
    {
        if (SettingsMenu.Instance != null)
            SettingsMenu.Instance.CloseSettings();

        // The pause panel comes back only when the game is paused, not after settings opened
        // from outside the pause menu.
        pausePanel.SetActive(isPaused);
    }

    public void SaveAndGoToMainMenu()
    {
        pausePanel.SetActive(false);
        // Time is restored before loading because this object survives the load, and otherwise the
        // menu scene would start with timeScale 0.
        isPaused = false;
        Time.timeScale = 1f;

        // This object outlives scenes, so the player it was given may be gone; look it up again.
        if (playerTransform == null) playerTransform = GameObject.FindGameObjectWithTag("Player")?.transform;
        // If no Player-tagged object is found, Save is called with null.
        SaveSystem.Instance?.Save(playerTransform);
        SceneManager.LoadScene(mainMenuSceneName);
    }

    public void QuitGame()
    {
        // Time is reset before quitting, as on the main-menu path, and the same Player lookup
        // precedes the save.
        Time.timeScale = 1f;
        if (playerTransform == null) playerTransform = GameObject.FindGameObjectWithTag("Player")?.transform;
        SaveSystem.Instance?.Save(playerTransform);
        Application.Quit();
    }
}
