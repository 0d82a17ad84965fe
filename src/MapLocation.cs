/*
 * Makes a map icon clickable, tinting it and showing a hint according to whether the player may
 * travel there. Availability is recomputed from PlayerStats and MapController on every frame and
 * every pointer event. The current location is never available, and the bandit location is
 * available only while bandits are pending. A static field holds the single selected location, so
 * a click hides the previous outline before MapController.SelectLocation is told of the choice.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapLocation : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public LocationData locationData;
    public Image locationImage;

    [Tooltip("Optional label shown below the location (e.g. 'Quota day!')")]
    public TMP_Text hintText;

    public GameObject outlineObject;

    private bool _isHovered;
    /// <summary>
    /// Shared by every instance, so at most one location keeps its outline shown at a time.
    /// </summary>
    private static MapLocation _selected;

    public static void ClearSelection()
    {
        if (_selected != null)
        {
            if (_selected.outlineObject != null)
                _selected.outlineObject.SetActive(false);
            _selected = null;
        }
    }

    /// <summary>
    /// The bandit location is the one whose sceneName matches PlayerStats.banditSceneName; false
    /// whenever either side is null.
    /// </summary>
    private bool IsBanditLocation =>
        locationData != null && PlayerStats.Instance != null &&
        locationData.sceneName == PlayerStats.Instance.banditSceneName;

    /// <summary>
    /// Matched by locationName against MapController.currentLocation.
    /// </summary>
    private bool IsCurrentLocation =>
        locationData != null && MapController.Instance != null &&
        locationData.locationName == MapController.Instance.currentLocation;

    // Bandit location is blocked while banditsPending is false. The state is
    // re-evaluated every Update so hints and greyed color stay current.
    private bool IsAvailable =>
        !IsCurrentLocation &&
        (!IsBanditLocation || (PlayerStats.Instance != null && PlayerStats.Instance.banditsPending));

    private void Update()
    {
        // Available icons are yellow while hovered and white otherwise; unavailable ones stay dark
        // grey (0.4) even while hovered.
        bool available = IsAvailable;
        if (locationImage != null)
            locationImage.color = available
                ? (_isHovered ? Color.yellow : Color.white)
                : new Color(0.4f, 0.4f, 0.4f, 1f);

        if (hintText == null) return;

        // The current-location hint takes priority over the bandit hint.
        if (IsCurrentLocation)
        {
            hintText.text = "You are here";
        }
        else if (IsBanditLocation)
        {
            // While blocked, shows the countdown, e.g. daysUntilBandits 3 gives "3d";
            // PlayerStats.Instance is non-null here because IsBanditLocation required it.
            hintText.text = available
                ? "Quota day!"
                : $"{PlayerStats.Instance.daysUntilBandits}d";
        }
        else
        {
            hintText.text = "";
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks on unavailable locations are ignored and leave the previous selection intact.
        if (!IsAvailable) return;

        if (_selected != null && _selected != this && _selected.outlineObject != null)
            _selected.outlineObject.SetActive(false);

        _selected = this;

        if (outlineObject != null)
            outlineObject.SetActive(true);
        if (MapController.Instance != null)
            MapController.Instance.SelectLocation(locationData, eventData.position);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHovered = true;
        // The hover flag is set before the availability check, so Update turns the icon yellow if
        // it becomes available while the pointer is still over it.
        if (!IsAvailable) return;
        if (locationImage != null)
            locationImage.color = Color.yellow;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHovered = false;
        // Restores white or grey directly rather than waiting for the next Update.
        if (locationImage != null)
            locationImage.color = IsAvailable ? Color.white : new Color(0.4f, 0.4f, 0.4f, 1f);
    }
}
