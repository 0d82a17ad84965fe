using UnityEngine;

/// <summary>
/// Singleton in the house: refreshes every HomeObjectVisual, hidden ones included, after an
/// upgrade level changes.
/// </summary>
public class HomeVisualManager : MonoBehaviour
{
    public static HomeVisualManager Instance;

    void Awake() => Instance = this;

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void RefreshAll()
    {
        foreach (HomeObjectVisual visual in FindObjectsOfType<HomeObjectVisual>(true))
            visual.Refresh();
    }
}
