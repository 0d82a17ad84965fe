using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Persistent map: opened from the door's OnInteract. Choosing a place shows the travel panel with
/// the cost of each way; choosing a way pays it through PlayerStats and loads the place's scene.
/// </summary>
public class MapController : MonoBehaviour
{
    public static MapController Instance;

    // Same order as travelButtons.
    private static readonly string[] travelTypes = { "walk", "bike", "bus", "taxi" };

    [Header("Panels")]
    public GameObject mapPanel;
    public GameObject travelPanel;
    public Button closeButton;

    [Header("Travel Panel (walk, bike, bus, taxi)")]
    public TMP_Text destinationText;
    public Button[] travelButtons = new Button[4];

    [Tooltip("locationName of the place the player is at")]
    public string currentLocation = "House";

    private LocationData selected;
    private InteractableObject door;

    void Awake()
    {
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); return; }

        RandomEventData.OnBanditEscortConfirmed += GoWithBandits;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        if (Instance != this) return;
        RandomEventData.OnBanditEscortConfirmed -= GoWithBandits;
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// However the scene changed (a travel, Continue, the bandits, a debug key), the place whose
    /// scene it is becomes currentLocation.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (MapLocation place in FindObjectsOfType<MapLocation>(true))
            if (place.locationData.sceneName == scene.name) currentLocation = place.locationData.locationName;
    }

    void Start()
    {
        mapPanel.SetActive(false);
        travelPanel.SetActive(false);
        closeButton.onClick.AddListener(CloseMap);
        AudioManager.AddClickSound(closeButton);
        for (int i = 0; i < travelButtons.Length; i++)
        {
            string type = travelTypes[i];
            travelButtons[i].onClick.AddListener(() => Travel(type));
        }
    }

    public void OpenMap(InteractableObject source)
    {
        door = source;
        mapPanel.SetActive(true);
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.mapOpen);
    }

    public void CloseMap()
    {
        MapLocation.ClearSelection();
        mapPanel.SetActive(false);
        travelPanel.SetActive(false);
        door?.EndInteraction();
        door = null;
    }

    /// <summary>
    /// Called by a MapLocation click: shows each way's costs for that place beside the click.
    /// </summary>
    public void SelectLocation(LocationData location, Vector2 screenPosition)
    {
        selected = location;
        travelPanel.SetActive(true);
        destinationText.text = location.locationName;
        for (int i = 0; i < travelButtons.Length; i++)
        {
            TravelCost c = location.GetTravelCost(travelTypes[i]);
            travelButtons[i].GetComponentInChildren<TMP_Text>().text =
                $"{travelTypes[i]}: {c.timeCost}h, {c.moneyCost}$, food {c.foodCost}, energy {c.energyCost}, joy {c.joyCost}";
        }
        travelPanel.transform.position = screenPosition;
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.travelPanelOpen);
    }

    /// <summary>
    /// Refused when the money is short; otherwise every cost is paid and the place's scene loads.
    /// </summary>
    public void Travel(string type)
    {
        PlayerStats stats = PlayerStats.Instance;
        if (selected == null || stats == null) return;

        TravelCost cost = selected.GetTravelCost(type);
        if (!stats.SpendMoney(cost.moneyCost))
        {
            Debug.Log("Not enough money to travel by " + type);
            return;
        }
        stats.SpendTime(cost.timeCost);
        stats.AddFood(-cost.foodCost);
        stats.AddEnergy(-cost.energyCost);
        stats.AddJoy(-cost.joyCost);

        AudioManager audio = AudioManager.Instance;
        if (audio != null)
            audio.PlaySFXCapped(type == "walk" ? audio.travelWalk : type == "bike" ? audio.travelBike
                              : type == "bus" ? audio.travelBus : audio.travelTaxi);

        string scene = selected.sceneName;
        CloseMap();
        SceneManager.LoadScene(scene);

        // The bandits' own place needs no escort there.
        if (scene != stats.banditSceneName) RandomEventUIController.Instance?.ShowAfterTravel();
    }

    void GoWithBandits() => SceneManager.LoadScene(PlayerStats.Instance.banditSceneName);
}
