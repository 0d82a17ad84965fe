/*
 * Ends the funeral scene. The finish button is hidden at start and loads nextScene when clicked,
 * while interacting with the coffin waits for the next dialogue to finish and then loads House.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FuneralSceneController : MonoBehaviour
{
    [Header("Coffin NPC")]
    public InteractableObject coffinInteractable;

    [Header("UI")]
    public Button finishButton;

    public string nextScene = "Cutscene";

    private void Start()
    {
        if (finishButton != null)
        {
            finishButton.gameObject.SetActive(false);
            finishButton.onClick.AddListener(() => SceneManager.LoadScene(nextScene));
            AudioManager.AddClickSound(finishButton);
        }

        if (coffinInteractable != null)
        {
            coffinInteractable.OnInteract.AddListener(OnCoffinInteracted);
        }
    }

    private void OnCoffinInteracted()
    {
        // Subscribing here rather than in Start ties the scene change to the dialogue that follows
        // a coffin click.
        DialogueUIController.Instance.OnDialogueFinished += OnCoffinDialogueFinished;
    }

    private void OnCoffinDialogueFinished(DialogueOutcome outcome, DialogueNode node)
    {
        DialogueUIController.Instance.OnDialogueFinished -= OnCoffinDialogueFinished;
        SceneManager.LoadScene("House");
    }
}
