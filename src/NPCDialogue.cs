/*
 * Holds one NPC's dialogue data and starts it through DialogueUIController. The lines come from a
 * single DialogueAsset, from DayVariant entries checked against PlayerStats, or from inline nodes,
 * and NPCDialogueAdapter chooses among these in that order each time StartDialogue runs.
 * StartDialogue sets the NPC's typing sound and subscribes to OnDialogueFinished before starting,
 * so the handler can unsubscribe and end the interaction when an outcome closes the talk. The Add
 * helpers append nodes to the inline list from code.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A variant matches only when all of its nonzero condition fields agree with the current day, day
/// of week and week.
/// </summary>
[System.Serializable]
public class DayVariant
{
    [Header("Condition  (0 = any)")]
    public int onDay      = 0;
    public int onDayOfWeek = 0;
    public int onWeek      = 0;

    [Header("Dialogue Asset  (takes priority over inline nodes below)")]
    public DialogueAsset dialogueAsset;

    [Header("Inline nodes  (used only when no asset assigned)")]
    public string startNodeId = "start";
    public List<DialogueNode> nodes = new();
}

public class NPCDialogue : MonoBehaviour
{
    [Header("Character Settings")]
    public string npcName      = "NPC";
    public string npcId        = "";
    [Range(0.5f, 2f)] public float typingPitch = 1f;
    [Header("Typing Sound")]
    public AudioClip typingClip;

    [Header("Dialogue Asset  (assign a DialogueAsset — overrides the node lists below)")]
    public DialogueAsset dialogueAsset;

    [Header("Day Variants  (each can also reference a DialogueAsset)")]
    public List<DayVariant> dayVariants = new();

    [Header("Fallback — inline nodes  (used only when no asset is assigned)")]
    public string startNodeId = "start";
    public List<DialogueNode> nodes = new();

    // Returns the day-conditional variant to use, or null to use the fallback
    public DayVariant GetMatchingVariant()
    {
        // Without PlayerStats no variant can be checked, so the fallback is used.
        if (PlayerStats.Instance == null) return null;
        int day   = PlayerStats.Instance.currentDay;
        int week  = PlayerStats.Instance.weekNumber;
        // The day of week cycles from 1 to 7 starting at day 1: day 8 gives 1 and day 14 gives 7.
        // Day 0 gives 0 because the C# remainder keeps the sign.
        int dow   = ((day - 1) % 7) + 1;

        // List order decides: the first match wins, so a variant with every condition at zero
        // hides all the variants after it.
        foreach (DayVariant v in dayVariants)
        {
            // Skip entries with no content (neither asset nor inline nodes)
            if (v.nodes.Count == 0 && v.dialogueAsset == null) continue;
            if (v.onDay       > 0 && v.onDay       != day)  continue;
            if (v.onDayOfWeek > 0 && v.onDayOfWeek != dow)  continue;
            if (v.onWeek      > 0 && v.onWeek      != week) continue;
            return v;
        }
        return null;
    }

    /// <summary>
    /// Wired to this NPC's InteractableObject.OnInteract. A new adapter picks the day's lines each
    /// time, as TimelineDialogueTrigger does; the interaction ends when the talk finishes.
    /// </summary>
    public void StartDialogue()
    {
        var adapter = new NPCDialogueAdapter(this);
        DialogueUIController.Instance.SetTypingSound(typingClip, typingPitch);
        // Subscribing before starting ensures the outcome reaches this NPC; the subscription lasts
        // until an outcome finishes the dialogue.
        DialogueUIController.Instance.OnDialogueFinished += OnDialogueFinished;
        DialogueUIController.Instance.StartDialogueWithAdapter(adapter, adapter.activeStartNodeId);
    }

    private void OnDialogueFinished(DialogueOutcome outcome, DialogueNode node)
    {
        // Removing itself here means each StartDialogue produces only one callback, and handlers
        // do not pile up over repeated talks.
        DialogueUIController.Instance.OnDialogueFinished -= OnDialogueFinished;
        GetComponent<InteractableObject>()?.EndInteraction();
    }

    // Called by the adapter — returns the node for the given id
    public DialogueNode GetNode(string id) => nodes.Find(n => n.id == id);

    // ── Helpers for building dialogue trees via code.

    public void AddMessage(string id, string speaker, string text, string next)
    {
        // Ids are not checked, so with duplicates the lookups return the node added first.
        nodes.Add(new DialogueNode
        {
            id          = id,
            speakerName = speaker,
            text        = text,
            type        = DialogueNodeType.Message,
            nextNodeId  = next
        });
    }

    public void AddOutcome(string id, string speaker, string text,
        DialogueOutcome outcome = DialogueOutcome.None,
        float joy = 0f, float energy = 0f, float money = 0f)
    {
        // DelayedFinish acts on the outcome value: LoadCutscene loads the Cutscene scene after the
        // listeners run.
        nodes.Add(new DialogueNode
        {
            id           = id,
            speakerName  = speaker,
            text         = text,
            type         = DialogueNodeType.Outcome,
            outcome      = outcome,
            joyEffect    = joy,
            energyEffect = energy,
            moneyEffect  = money
        });
    }

    public void AddChoice(string id, string speaker, string text,
        params (string choiceText, string nextId)[] choices)
    {
        DialogueNode node = new DialogueNode
        {
            id          = id,
            speakerName = speaker,
            text        = text,
            type        = DialogueNodeType.Choice
        };

        // Each tuple becomes one DialogueChoice in order; with no tuples the node has no choices
        // and the controller shows a single "..." button.
        foreach (var (choiceText, nextId) in choices)
            node.choices.Add(new DialogueChoice { text = choiceText, nextNodeId = nextId });

        nodes.Add(node);
    }
}
