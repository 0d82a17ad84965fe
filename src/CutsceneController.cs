/*
 * At start, hides the Player-tagged object and the map controller's map and travel panels, then
 * plays the assigned timeline, so the cutscene runs without gameplay objects or panels showing.
 */
using UnityEngine;
using TMPro;

public class CutsceneController : MonoBehaviour
{
    public UnityEngine.Playables.PlayableDirector director;

    void Start()
    {
        // FindGameObjectWithTag finds only active objects, so a player that is already hidden is
        // left as it is.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null) player.SetActive(false);
        if (MapController.Instance != null)
        {
            if (MapController.Instance.mapPanel != null)    MapController.Instance.mapPanel.SetActive(false);
            if (MapController.Instance.travelPanel != null) MapController.Instance.travelPanel.SetActive(false);
        }
        if (director != null) director.Play();
    }
}
