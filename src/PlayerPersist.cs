/*
 * Keeps one player object alive across scene loads, and only that kept instance handles
 * sceneLoaded; later copies destroy themselves in Awake. Scenes in the hidden list deactivate the
 * player. Any other scene reactivates it and places it at a saved position, if SaveSystem requests
 * one for this scene, or else on the object tagged SpawnPoint. When ClickToMove is present, the
 * player is snapped to the grid.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerPersist : MonoBehaviour
{
    public static PlayerPersist Instance;

    private static readonly string[] hiddenScenes = {
        "Menu", "Credits", "Cutscene", "GoodEnding", "BadEnding"
    };

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
            SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        bool hidden = System.Array.IndexOf(hiddenScenes, scene.name) >= 0;
        if (hidden)
        {
            // Deactivating does not unsubscribe, so the handler still runs on the next load and
            // reactivates the player.
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        var spawn = GameObject.FindGameObjectWithTag("SpawnPoint");
        if (spawn == null) return;

        // A continued game puts the player back where it was saved rather than on the spawn.
        Vector3 place = spawn.transform.position;
        SaveSystem save = SaveSystem.Instance;
        if (save != null && save.restorePosition && save.currentData.sceneName == scene.name)
        {
            place = new Vector3(save.currentData.playerX, save.currentData.playerY, 0f);
            // Cleared after use, so later loads go back to the spawn point.
            save.restorePosition = false;
        }

        var clickMove = GetComponent<ClickToMove>();
        if (clickMove != null)
        {
            // Snaps to the nearest tile, so with tileSize 1 a saved position of (3.4, 2.6) becomes
            // tile (3, 3).
            clickMove.currentTile = clickMove.WorldToTile(place);
            transform.position = clickMove.TileToWorld(clickMove.currentTile);
            clickMove.AllowMovement();
        }
        else
        {
            transform.position = place;
        }
    }
}
