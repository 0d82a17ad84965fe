/*
 * Runs one interaction at a time with the Player-tagged object. TriggerInteract stops that
 * object's ClickToMove and plays its interact, then raises OnInteract at once or after
 * interactAnimDelay seconds. The object stays busy until EndInteraction clears the flag and
 * returns control.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractableObject : MonoBehaviour
{
    [Header("Settings")]
    public string objectName = "Object";
    public float interactionDistance = 1.5f;
    [Tooltip("Задержка перед открытием UI — поставь длину анимации интеракции (0 = мгновенно)")]
    public float interactAnimDelay = 1.0f;

    [Header("Events")]
    public UnityEvent OnInteract;

    [Header("Player")]
    public Transform player;
    public ClickToMove playerMovement;

    private bool isInteractable = true;
    private bool isInteracting;

    public void SetInteractable(bool value) => isInteractable = value;
    public bool CanInteract => isInteractable && !isInteracting;

    void Start()
    {
        FindPlayer();
    }

    void OnEnable()
    {
        // Clears a busy flag left over if the object was deactivated mid-interaction, since
        // deactivation also stops DelayedInvoke before OnInteract fires.
        isInteracting = false;
        FindPlayer();
    }

    void FindPlayer()
    {
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
        {
            player = playerObj.transform;
            playerMovement = playerObj.GetComponent<ClickToMove>();
        }
        else
        {
            Debug.LogWarning(objectName + ": Player not found!");
        }
    }

    public void TriggerInteract()
    {
        // Repeated calls are ignored until EndInteraction runs, so some listener or other code
        // must call it or the object stays locked.
        if (!isInteractable || isInteracting) return;
        isInteracting = true;

        if (playerMovement != null)
        {
            playerMovement.StopMovement();
            playerMovement.PlayInteract();
        }

        // A delay of 0 or less raises OnInteract in the same frame.
        if (interactAnimDelay > 0f)
            StartCoroutine(DelayedInvoke());
        else
            OnInteract?.Invoke();
    }

    System.Collections.IEnumerator DelayedInvoke()
    {
        yield return new WaitForSeconds(interactAnimDelay);
        OnInteract?.Invoke();
    }

    public void EndInteraction()
    {
        isInteracting = false;

        // Looks the player up again in case it did not exist when Start or OnEnable ran.
        if (playerMovement == null) FindPlayer();

        playerMovement?.ReturnControl();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionDistance);
    }
}
