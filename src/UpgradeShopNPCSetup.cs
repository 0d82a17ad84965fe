/*
 * Replaces this NPC's dialogue in Awake with a short graph built in code: a greeting leads to a
 * choice whose two answers end with OpenShop or with no outcome. RequireComponent guarantees the
 * NPCDialogue that GetComponent reads.
 */
using UnityEngine;

[RequireComponent(typeof(NPCDialogue))]
[RequireComponent(typeof(InteractableObject))]
public class UpgradeShopNPCSetup : MonoBehaviour
{
    void Awake()
    {
        NPCDialogue dialogue = GetComponent<NPCDialogue>();

        // Clearing first drops any nodes set in the Inspector so only the nodes below remain.
        dialogue.nodes.Clear();

        dialogue.npcName = "Shop Worker";
        dialogue.npcId = "upgrade_shop_worker";
        // Must match the id of the first node added below, or the conversation has no entry point.
        dialogue.startNodeId = "start";

        
        dialogue.AddMessage("start", "Shop Worker",
            "Hey. Looking for something for the apartment?", "choice");

        dialogue.AddChoice("choice", "You", "...",
            ("Show me what you've got.", "open_shop"),
            ("Not right now.", "decline"));

        dialogue.AddOutcome("open_shop", "Shop Worker",
            "Sure, take a look.", DialogueOutcome.OpenShop);

        dialogue.AddOutcome("decline", "Shop Worker",
            "Alright. We're here when you need us.", DialogueOutcome.None);
    }
}
