using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// HartDialogue.cs — diálogo de Hart en el bar de Pedro.
///
/// Hart reacciona al dinero actual del jugador (PlayerStats)
/// y al estado de la deuda total.
/// Tono: cercano y prepotente. Amenaza sutil bajo la superficie.
///
/// Requiere: NPCDialogue en el mismo GameObject.
/// </summary>
[RequireComponent(typeof(NPCDialogue))]
public class HartDialogue : MonoBehaviour
{
    private void Awake()
    {
        NPCDialogue npc = GetComponent<NPCDialogue>();
        npc.npcName     = "Hart";
        npc.npcId       = "hart";
        npc.startNodeId = "start";
        npc.nodes       = Build();
    }

    private List<DialogueNode> Build()
    {
        // Leer estado actual del jugador
        float debt  = PlayerStats.Instance != null ? PlayerStats.Instance.totalDebt : 0f;
        float money = PlayerStats.Instance != null ? PlayerStats.Instance.money     : 0f;

        List<DialogueNode> n = new List<DialogueNode>();

        AddMessage(n, "start", "Hart", "Hey, look who showed up! Our favourite client.", "w1");
        // F0 rounds to whole numbers, for example a debt of 1234.6 shows as "1235$".
        AddMessage(n, "w1", "Hart", $"Still owe {debt:F0}$. That's almost impressive.", "w2");
        AddMessage(n, "w2", "Hart", "Most people at your level have already... relocated.", "w3");

        // Reacción al dinero actual del jugador
        if (money < 100f)
        {
            AddMessage(n, "w3", "Hart", $"What's that in your pocket — {money:F0}$? Ha.", "w4");
            AddMessage(n, "w4", "Hart", "Don't worry. Pedro has a great sense of humour.", "w5");
            AddMessage(n, "w5", "Hart", "Well. Sometimes.", "end");
        }
        else
        {
            AddMessage(n, "w3", "Hart", "Pedro's in a good mood today. Relatively speaking.", "w4");
            AddMessage(n, "w4", "Hart", "Don't push it.", "end");
        }

        // This is the shared terminal node for both branches, with no follow-up node.
        AddOutcome(n, "end", "Hart", "*grins*", DialogueOutcome.None);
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

    private static void AddOutcome(List<DialogueNode> list, string id, string speaker,
                                   string text, DialogueOutcome outcome)
    {
        list.Add(new DialogueNode {
            id = id, speakerName = speaker, text = text,
            type = DialogueNodeType.Outcome, outcome = outcome
        });
    }
}
