using UnityEngine;
using UnityEngine.Playables;

public class TimelineReturnControl : MonoBehaviour
{
    public PlayableDirector director;

    private void OnEnable()
    {
        director.stopped += OnTimelineStopped;
    }

    private void OnDisable()
    {
        director.stopped -= OnTimelineStopped;
    }

    /// <summary>
    /// Fires when the timeline ends or is stopped. The player is looked up by tag each time; as
    /// that skips inactive objects, a player hidden for the cutscene is found as PlayerPersist's.
    /// </summary>
    private void OnTimelineStopped(PlayableDirector d)
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player == null && PlayerPersist.Instance != null) player = PlayerPersist.Instance.gameObject;
        if (player == null) return;

        player.SetActive(true);
        // ClickToMove is optional on the player. AllowMovement runs only when it is present.
        player.GetComponent<ClickToMove>()?.AllowMovement();
    }
}
