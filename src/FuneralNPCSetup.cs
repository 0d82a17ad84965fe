/*
 * Builds one funeral character's dialogue tree at startup from the type chosen in the inspector.
 * Awake empties the attached NPCDialogue's node list and passes it to one setup method per type.
 * Each setup method fills in the name, id and start node, then adds nodes through AddMessage,
 * AddChoice and AddOutcome. Nodes refer to each other by string id: a message or choice names the
 * id that follows it, and every path ends at an outcome node. Ids such as "start", "choice" and
 * "end" repeat between characters because each component fills only its own NPCDialogue.
 */
using UnityEngine;

/// <summary>
/// Each value selects one setup method in Awake; Coffin gets a conversation of its own just like
/// the people do.
/// </summary>
public enum FuneralNPCType { Uncle, UnclesWife, Priest, MumsSister, Coffin, Neighbour }

/// <summary>
/// The RequireComponent attributes make Unity add these components, so the GetComponent call in
/// Awake finds an NPCDialogue to fill.
/// </summary>
[RequireComponent(typeof(NPCDialogue))]
[RequireComponent(typeof(InteractableObject))]
public class FuneralNPCSetup : MonoBehaviour
{
    /// <summary>
    /// This is read only once, in Awake, so changing it later does not rebuild the dialogue.
    /// </summary>
    public FuneralNPCType npcType;

    private void Awake()
    {
        NPCDialogue d = GetComponent<NPCDialogue>();
        // Clearing first discards any nodes authored in the inspector, so the Add calls below do
        // not append to them.
        d.nodes.Clear();

        // There is no default branch; the six enum values are all handled, but a value cast from
        // outside that range would leave the node list empty.
        switch (npcType)
        {
            case FuneralNPCType.Uncle:          SetupUncle(d);       break;
            case FuneralNPCType.UnclesWife:     SetupUnclesWife(d);  break;
            case FuneralNPCType.Priest:         SetupPriest(d);      break;
            case FuneralNPCType.MumsSister:     SetupMumsSister(d);  break;
            case FuneralNPCType.Coffin:         SetupCoffin(d);      break;
            case FuneralNPCType.Neighbour:      SetupNeighbour(d);   break;
        }
    }

    // -------------------------------------------------------
    private void SetupUncle(NPCDialogue d)
    {
        d.npcName     = "Uncle Vanya";
        d.npcId       = "uncle_vanya";
        d.startNodeId = "start";

        d.AddMessage("start", "Uncle Vanya",
            "She was the best of us. Always was.", "start_2");

        d.AddMessage("start_2", "Uncle Vanya",
            "Your father should be here. But he's not. So I am.", "choice");

        // Each tuple pairs the button text with the node id it jumps to. For example, "Do you know
        // where dad is?" runs reply_dad, then reply_dad_2, then end, while the other option
        // reaches end after one line.
        d.AddChoice("choice", "You", "...",
            ("Do you know where dad is?", "reply_dad"),
            ("Thanks for being here.",    "reply_thanks"));

        d.AddMessage("reply_dad", "Uncle Vanya",
            "No. And honestly... I stopped looking.", "reply_dad_2");

        d.AddMessage("reply_dad_2", "Uncle Vanya",
            "Some people just disappear. Your mother deserved better than that.", "end");

        d.AddMessage("reply_thanks", "Uncle Vanya",
            "Of course. She was my sister.", "end");

        // Both branches meet at this single node with DialogueOutcome.None, so the choice changes
        // only the lines heard, not the outcome passed on.
        d.AddOutcome("end", "Uncle Vanya",
            "You need anything — call me. I mean it.", DialogueOutcome.None);
    }

    private void SetupUnclesWife(NPCDialogue d)
    {
        d.npcName     = "Aunt Lena";
        d.npcId       = "aunt_lena";
        d.startNodeId = "start";

        d.AddMessage("start", "Aunt Lena",
            "I'm so sorry. She seemed like a wonderful woman.", "choice");

        d.AddChoice("choice", "You", "...",
            ("She was.",      "reply_yes"),
            ("Thank you.",    "reply_thanks"));

        d.AddMessage("reply_yes", "Aunt Lena",
            "Vanya always spoke so highly of her. You should be proud.", "end");

        d.AddMessage("reply_thanks", "Aunt Lena",
            "Of course. Let us know if you need anything at all.", "end");

        d.AddOutcome("end", "Aunt Lena",
            "Take care of yourself.", DialogueOutcome.None);
    }

    private void SetupPriest(NPCDialogue d)
    {
        d.npcName     = "Father Nikolai";
        d.npcId       = "priest";
        d.startNodeId = "start";

        d.AddMessage("start", "Father Nikolai",
            "She is at peace now. The Lord has taken her home.", "reply");

        // The player's silent reply is a plain message, not a choice, so the priest's conversation
        // is a straight three-node path.
        d.AddMessage("reply", "You", "...", "end");

        d.AddOutcome("end", "Father Nikolai",
            "Grieve as long as you need. But then live. She would have wanted that.",
            DialogueOutcome.None);
    }

    private void SetupMumsSister(NPCDialogue d)
    {
        d.npcName     = "Aunt Masha";
        d.npcId       = "aunt_masha";
        d.startNodeId = "start";

        d.AddMessage("start", "Aunt Masha",
            "I keep thinking about the last time I saw her.", "start_2");

        d.AddMessage("start_2", "Aunt Masha",
            "We had coffee. She was talking about you. About how proud she was.", "choice");

        d.AddChoice("choice", "You", "...",
            ("What did she say?",  "reply_what"),
            ("I didn't know that.", "reply_didnt"));

        // This branch runs two lines before reaching end, while reply_didnt reaches it after one.
        d.AddMessage("reply_what", "Aunt Masha",
            "That you were finding your way. That you'd be alright.", "reply_what_2");

        d.AddMessage("reply_what_2", "Aunt Masha",
            "She believed in you. Even when things were hard.", "end");

        d.AddMessage("reply_didnt", "Aunt Masha",
            "She didn't say it to your face. That was just her way.", "end");

        d.AddOutcome("end", "Aunt Masha",
            "I'm here if you ever want to talk about her. She was my whole childhood.",
            DialogueOutcome.None);
    }

    private void SetupNeighbour(NPCDialogue d)
    {
        d.npcName     = "Mikhail";
        d.npcId       = "neighbour_mikhail";
        d.startNodeId = "start";

        d.AddMessage("start", "Mikhail",
            "I lived next door for twelve years. She always said hello. Every single time.", "start_2");

        d.AddMessage("start_2", "Mikhail",
            "Doesn't sound like much. But you'd be surprised how rare that is.", "choice");

        d.AddChoice("choice", "You", "...",
            ("Did you know her well?",  "reply_know"),
            ("Thank you for coming.",   "reply_thanks"));

        d.AddMessage("reply_know", "Mikhail",
            "Not really. We talked about the weather. The pipes. Stupid things.", "reply_know_2");

        d.AddMessage("reply_know_2", "Mikhail",
            "But she always asked how I was doing. And she actually listened.", "end");

        d.AddMessage("reply_thanks", "Mikhail",
            "She would've done the same for me. Least I could do.", "end");

        d.AddOutcome("end", "Mikhail",
            "You take care of yourself, kid. She raised you on her own. That means something.",
            DialogueOutcome.None);
    }

    private void SetupCoffin(NPCDialogue d)
    {
        d.npcName     = "";
        d.npcId       = "";
        // The start id here is not "start", so it must match the first node added below or the
        // conversation has no entry point.
        d.startNodeId = "coffin_1";

        d.AddMessage("coffin_1", "", "Mum...", "coffin_2");
        d.AddMessage("coffin_2", "", "You look so small in there. You were never small.", "coffin_3");
        d.AddMessage("coffin_3", "", "I don't know what I'm supposed to feel right now.", "coffin_4");
        d.AddMessage("coffin_4", "", "Dad's gone. Now you.", "coffin_5");
        d.AddMessage("coffin_5", "", "It was just a road. Just a normal road.", "coffin_6");
        // The coffin is a straight chain of six nodes with no choice, ending on this outcome.
        d.AddOutcome("coffin_6", "", "I'm sorry I wasn't there.", DialogueOutcome.None);
    }
}
