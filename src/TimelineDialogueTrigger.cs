/*
 * Pauses a timeline to run an NPC conversation and resumes it when the dialogue finishes. The
 * listed animators switch to unscaled time during the pause and are set to Normal afterwards,
 * whatever mode they had before.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineDialogueTrigger : MonoBehaviour
{
    public PlayableDirector director;
    public NPCDialogue npcDialogue;
    public Animator[] animatorsToKeepPlaying;

    public void TriggerDialogue()
    {
        if (npcDialogue == null || DialogueUIController.Instance == null) return;

        director.Pause();
        foreach (var anim in animatorsToKeepPlaying)
            if (anim != null) anim.updateMode = AnimatorUpdateMode.UnscaledTime;

        var adapter = new NPCDialogueAdapter(npcDialogue);
        DialogueUIController.Instance.OnDialogueFinished += OnFinished;
        DialogueUIController.Instance.StartDialogueWithAdapter(adapter, adapter.activeStartNodeId);
    }

    private void OnFinished(DialogueOutcome outcome, DialogueNode node)
    {
        // Unsubscribing first keeps later dialogues from resuming this director again.
        DialogueUIController.Instance.OnDialogueFinished -= OnFinished;
        foreach (var anim in animatorsToKeepPlaying)
            if (anim != null) anim.updateMode = AnimatorUpdateMode.Normal;
        director.Resume();
    }
}
