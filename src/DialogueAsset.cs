/*
 * Project asset that holds a dialogue's nodes and the id of the node to start from.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewDialogue", menuName = "Dialogue/Dialogue Asset")]
public class DialogueAsset : ScriptableObject, IDialogueSource
{
    public string startNodeId = "start";
    public List<DialogueNode> nodes = new List<DialogueNode>();

    /// <summary>
    /// Linear search; if ids repeat, the first matching node wins.
    /// </summary>
    public DialogueNode GetNode(string id)
        => nodes.Find(n => n.id == id);
}
