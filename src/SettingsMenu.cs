using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent settings panel, opened from the main menu and the pause menu. Its sliders set the
/// AudioManager's music and effects volumes.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    public static SettingsMenu Instance;

    [Header("Panel")]
    public GameObject settingsPanel;
    public Button closeButton;

    [Header("Volume")]
    public Slider musicSlider;
    public Slider sfxSlider;

    void Awake()
    {
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); }
    }

    void Start()
    {
        settingsPanel.SetActive(false);
        musicSlider.onValueChanged.AddListener(v => AudioManager.Instance?.SetMusicVolume(v));
        sfxSlider.onValueChanged.AddListener(v => AudioManager.Instance?.SetSFXVolume(v));
        closeButton.onClick.AddListener(Close);
        AudioManager.AddClickSound(closeButton);
    }

    public void OpenSettings() => settingsPanel.SetActive(true);

    public void CloseSettings() => settingsPanel.SetActive(false);

    public bool IsOpen() => settingsPanel.activeSelf;

    void Close()
    {
        // Opened from the pause menu, closing goes back to its panel.
        if (PauseMenu.Instance != null && PauseMenu.Instance.IsPaused()) PauseMenu.Instance.CloseSettings();
        else CloseSettings();
    }
}
