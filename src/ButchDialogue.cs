/*
 * Sets up Butch's fixed, branchless dialogue when the object wakes by filling the NPCDialogue on
 * the same object with a list of nodes. Each message node names the next by id, so the chain runs
 * start, b1, b2, b3, b4, then ends on an outcome node with no effect.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ButchDialogue.cs — diálogo simple de Butch.
/// Butch no tiene árbol de opciones: solo transmite la amenaza.
///
/// Requiere: NPCDialogue en el mismo GameObject.
/// </summary>
[RequireComponent(typeof(NPCDialogue))]
public class ButchDialogue : MonoBehaviour
{
    private void Awake()
    {
        // RequireComponent keeps an NPCDialogue on this object, so this lookup finds one.
        NPCDialogue npc = GetComponent<NPCDialogue>();
        npc.npcName     = "Butch";
        npc.npcId       = "butch";
        // Must equal the id of the first node added in Build.
        npc.startNodeId = "start";
        npc.nodes       = Build();
    }

    private List<DialogueNode> Build()
    {
        List<DialogueNode> n = new List<DialogueNode>();
        AddMessage(n, "start", "Butch", "...", "b1");
        AddMessage(n, "b1",    "Butch", "You're back.", "b2");
        AddMessage(n, "b2",    "Butch", "Good.", "b3");
        AddMessage(n, "b3",    "Butch", "Pedro's been patient. I haven't.", "b4");
        // Links to the outcome node below by id, so both strings must match exactly.
        AddMessage(n, "b4",    "Butch", "Pay up. Don't make him ask twice.", "end");
        AddOutcome(n, "end",   "Butch", "...", DialogueOutcome.None);
        return n;
    }

    private static void AddMessage(List<DialogueNode> list, string id, string speaker,
                                   string text, string next)
    {
        list.Add(new DialogueNode {
            id = id, speakerName = speaker, text = text,
            type = DialogueNodeType.Message, nextNodeId = next
        });
    }

    /// <summary>
    /// Outcome nodes set no nextNodeId, leaving it at its default.
    /// </summary>
    private static void AddOutcome(List<DialogueNode> list, string id, string speaker,
                                   string text, DialogueOutcome outcome)
    {
        list.Add(new DialogueNode {
            id = id, speakerName = speaker, text = text,
            type = DialogueNodeType.Outcome, outcome = outcome
        });
    }
}
