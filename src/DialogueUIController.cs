/*
 * Runs a single persistent dialogue window that asks an IDialogueSource for nodes by id, shows
 * each node's speaker and text, and reveals the text one character at a time with typing sounds.
 * Clicks in Update skip the typing or move a Message node to its next id. Choice nodes build
 * buttons that jump to their own ids, and Outcome nodes wait outcomeDelay, close the window and
 * raise OnDialogueFinished. currentSource, currentNode and typingCoroutine are the shared state:
 * StartDialogueWithAdapter sets the source before the first node is shown, and CloseDialogue
 * clears it. The adapters at the end let NPC and bandit data act as sources.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class DialogueUIController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys itself in Awake.
    /// </summary>
    public static DialogueUIController Instance;

    [Header("Dialogue Panel")]
    public GameObject dialoguePanel;
    public TMP_Text speakerNameText;
    public TMP_Text dialogueText;
    public GameObject clickIndicator;

    [Header("Choices")]
    public GameObject choicesPanel;
    public Transform choicesContent;
    public GameObject choiceButtonPrefab;

    [Header("Typing Settings")]
    public float typeSpeed = 0.04f;
    [Range(0.5f, 2f)] public float defaultPitch  = 1f;
    [Range(0.5f, 2f)] public float playerPitch   = 1f;
    /// <summary>
    /// Compared exactly with node.speakerName to pick playerTypingSound and playerPitch, and to
    /// keep the SetTypingSound clip off the player's lines.
    /// </summary>
    public string playerSpeakerName = "You";

    [Header("Typing Sound — NPC")]
    public AudioClip defaultTypingSound;

    [Header("Typing Sound — Player")]
    public AudioClip playerTypingSound;

    [Header("Typing Sound — Per Speaker")]
    public List<SpeakerSound> speakerSounds = new List<SpeakerSound>();

    private AudioSource _audioSource;
    /// <summary>
    /// Set by SetTypingSound; PlayTypingSound uses this clip and pitch for non-player speakers that
    /// have no node voice or per-speaker sound.
    /// </summary>
    private AudioClip   _activeClip;
    private float       _activePitch = 1f;

    /// <summary>
    /// Both are null while no dialogue is open, so Update ignores clicks and ShowNode refuses to
    /// run.
    /// </summary>
    private IDialogueSource currentSource;
    private DialogueNode currentNode;
    /// <summary>
    /// Holds either the running TypeText or a pending DelayedFinish, so stopping it cancels
    /// whichever one is active.
    /// </summary>
    private Coroutine typingCoroutine;

    private bool isTyping       = false;
    /// <summary>
    /// Set by a click during typing; TypeText reads it before each character and clears it when it
    /// finishes.
    /// </summary>
    private bool skipRequested  = false;

    /// <summary>
    /// Raised for an Outcome node after the window has closed, with the node's outcome and the node
    /// itself.
    /// </summary>
    public System.Action<DialogueOutcome, DialogueNode> OnDialogueFinished;

    void Awake()
    {
        // The surviving instance persists across scene loads, and a duplicate is destroyed before
        // it reaches EnsureEventSystem.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        EnsureEventSystem();
    }

    /// <summary>
    /// Keeps an EventSystem alive across scenes so the persistent choice buttons can receive
    /// clicks, and creates one with a StandaloneInputModule when the scene has none.
    /// </summary>
    static void EnsureEventSystem()
    {
        EventSystem es = EventSystem.current;
        if (es != null) { DontDestroyOnLoad(es.gameObject); return; }

        GameObject go = new GameObject("EventSystem (auto)");
        go.AddComponent<EventSystem>();
        go.AddComponent<StandaloneInputModule>();
        DontDestroyOnLoad(go);
    }

    void Start()
    {
        dialoguePanel.SetActive(false);
        choicesPanel.SetActive(false);
        if (clickIndicator) clickIndicator.SetActive(false);

        // Voice and typing sounds share this one source, and its pitch is set before each
        // PlayOneShot.
        _audioSource = gameObject.GetComponent<AudioSource>();
        if (_audioSource == null)
            _audioSource = gameObject.AddComponent<AudioSource>();
        _audioSource.playOnAwake = false;
    }

    void Update()
    {
        if (!dialoguePanel.activeSelf) return;
        if (currentSource == null) return;

        // Clicks are ignored while a random event window is showing, so they do not advance the
        // dialogue underneath it.
        if (RandomEventUIController.Instance != null &&
            RandomEventUIController.Instance.IsShowing()) return;

        if (Input.GetMouseButtonDown(0))
        {
            // A click on a choice button is handled by that button's listener, and returning here
            // stops the same click from also advancing a node.
            if (IsPointerOverChoices()) return;

            // The first click during typing only reveals the rest of the text, so a second click
            // is needed to advance.
            if (isTyping) { skipRequested = true; return; }

            // Only Message nodes advance on a click: Choice nodes wait for a button and Outcome
            // nodes finish by themselves. ShowNode ignores an empty nextNodeId, so a message
            // without one stays on screen.
            if (currentNode != null && currentNode.type == DialogueNodeType.Message)
            {
                if (clickIndicator) clickIndicator.SetActive(false);
                ShowNode(currentNode.nextNodeId);
            }
        }
    }

    bool IsPointerOverChoices()
    {
        if (!choicesPanel.activeSelf) return false;

        EventSystem es = EventSystem.current;
        if (es == null) return false;

        // Raycasts every UI target under the mouse and returns true when any hit lies inside
        // choicesContent, including the buttons' child objects.
        PointerEventData ped = new PointerEventData(es) { position = Input.mousePosition };
        var results = new List<RaycastResult>();
        es.RaycastAll(ped, results);

        foreach (var hit in results)
            if (hit.gameObject.transform.IsChildOf(choicesContent)) return true;

        return false;
    }

    /// <summary>
    /// Wraps the bandit data in BanditDialogueAdapter so it goes through the same node path as any
    /// other source.
    /// </summary>
    public void StartDialogue(BanditDialogue banditDialogue, string startNodeId = "start")
    {
        StartDialogueWithAdapter(new BanditDialogueAdapter(banditDialogue), startNodeId);
    }

    public void StartDialogueWithAdapter(IDialogueSource source, string startNodeId = "start")
    {
        // Setting the source here replaces any dialogue already running, and StartTyping then
        // stops that dialogue's coroutine.
        currentSource = source;
        dialoguePanel.SetActive(true);
        ShowNode(startNodeId);
    }

    public void CloseDialogue()
    {
        // This stops the typing, or a DelayedFinish still waiting, so a closed dialogue's outcome
        // does not fire later into another one.
        if (typingCoroutine != null) StopCoroutine(typingCoroutine);
        dialoguePanel.SetActive(false);
        choicesPanel.SetActive(false);
        currentNode   = null;
        currentSource = null;

        // Return player movement
        GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
        playerGO?.GetComponent<ClickToMove>()?.ReturnControl();
    }

    void ShowNode(string nodeId)
    {
        // A null or empty id counts as the end of a path and leaves the current screen unchanged.
        if (string.IsNullOrEmpty(nodeId)) return;

        if (currentSource == null)
        {
            Debug.LogError("[DialogueUI] No active dialogue source");
            return;
        }

        // An unknown id logs an error and keeps the previous node, so the window stays open on its
        // last text.
        DialogueNode node = currentSource.GetNode(nodeId);

        if (node == null)
        {
            Debug.LogError("Node not found: " + nodeId);
            return;
        }

        currentNode = node;
        choicesPanel.SetActive(false);
        if (clickIndicator) clickIndicator.SetActive(false);

        speakerNameText.text = node.speakerName;

        // Resolve clip and pitch: node voice > speakerSounds list (any speaker including player)
        AudioClip voiceClip  = node.voiceClip;
        float     voiceClipPitch = node.voicePitch;

        if (voiceClip == null)
        {
            // Falls back to the speakerSounds entry whose name matches exactly, and the first
            // entry wins if names repeat.
            SpeakerSound match = speakerSounds.Find(s => s.speakerName == node.speakerName);
            if (match != null && match.voiceClip != null)
            {
                voiceClip      = match.voiceClip;
                voiceClipPitch = match.voicePitch;
            }
        }

        // This voice clip plays once when the node appears, separately from the per-character
        // typing sounds.
        if (voiceClip != null)
        {
            _audioSource.pitch = voiceClipPitch;
            _audioSource.PlayOneShot(voiceClip);
        }

        // The three types differ only in what follows the typing: Message shows the click
        // indicator, Choice builds buttons, and Outcome schedules the finish. A node of any other
        // type shows no new text.
        switch (node.type)
        {
            case DialogueNodeType.Message:
                StartTyping(node.text, OnMessageTypingDone);
                break;

            case DialogueNodeType.Choice:
                StartTyping(node.text, OnChoiceTypingDone);
                break;

            case DialogueNodeType.Outcome:
                StartTyping(node.text, () => OnOutcomeDone(node));
                break;
        }
    }

    void StartTyping(string text, System.Action onDone)
    {
        // Stopping the old coroutine first keeps only one TypeText alive, so two nodes never type
        // over each other.
        if (typingCoroutine != null) StopCoroutine(typingCoroutine);
        typingCoroutine = StartCoroutine(TypeText(text, onDone));
    }

    IEnumerator TypeText(string fullText, System.Action onDone)
    {
        isTyping      = true;
        skipRequested = false;
        // The whole string is set at once and revealed through maxVisibleCharacters, so the layout
        // and line wrapping are fixed from the start.
        dialogueText.text = fullText;
        dialogueText.maxVisibleCharacters = 0;

        int charCount = 0;

        for (int i = 0; i < fullText.Length; i++)
        {
            // This is checked once per character after each wait, so a skip shows the full text at
            // most typeSpeed later, and onDone still runs.
            if (skipRequested)
            {
                dialogueText.maxVisibleCharacters = fullText.Length;
                break;
            }

            dialogueText.maxVisibleCharacters = i + 1;

            char c = fullText[i];
            // Whitespace never plays a sound, and ++charCount runs only for other characters, so
            // every second visible character clicks: "Hi there" has seven, sounding at the 2nd,
            // 4th and 6th.
            if (c != ' ' && c != '\n' && c != '\t' && ++charCount % 2 == 0)
                PlayTypingSound();

            // Real-time waits keep the typing going while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(typeSpeed);
        }

        isTyping      = false;
        skipRequested = false;

        // Empty text skips the loop, so onDone is called at once.
        onDone?.Invoke();
    }

    public void SetTypingSound(AudioClip clip, float pitch = 1f)
    {
        // The clip stays in force for non-player speakers until the next call; a null clip sends
        // them to defaultTypingSound.
        _activeClip  = clip;
        _activePitch = pitch;
    }

    // Registers or updates a per-speaker voice clip at runtime
    public void SetSpeakerVoice(string speaker, AudioClip voiceClip, float pitch = 1f)
    {
        // Names are matched exactly, so an existing entry is updated in place rather than added a
        // second time.
        SpeakerSound existing = speakerSounds.Find(s => s.speakerName == speaker);
        if (existing != null) { existing.voiceClip = voiceClip; existing.voicePitch = pitch; return; }
        speakerSounds.Add(new SpeakerSound { speakerName = speaker, voiceClip = voiceClip, voicePitch = pitch });
    }

    void PlayTypingSound()
    {
        if (_audioSource == null) return;

        // The clip is chosen for each sound rather than cached, so it follows whichever node is
        // being typed.
        string    speaker = currentNode?.speakerName ?? "";
        AudioClip clip    = null;
        float     pitch   = defaultPitch;

        // Priority: node voice > per-speaker sound > player sound > active clip > default
        if (currentNode?.voiceClip != null)
        {
            clip  = currentNode.voiceClip;
            pitch = currentNode.voicePitch;
        }
        else
        {
            SpeakerSound match = speakerSounds.Find(s => s.speakerName == speaker);
            if (match != null && match.clip != null)
            {
                clip  = match.clip;
                pitch = match.pitch;
            }
            else if (speaker == playerSpeakerName && playerTypingSound != null)
            {
                clip  = playerTypingSound;
                pitch = playerPitch;
            }
            else if (_activeClip != null && speaker != playerSpeakerName)
            {
                clip  = _activeClip;
                pitch = _activePitch;
            }
            else
            {
                clip  = defaultTypingSound;
                pitch = defaultPitch;
            }
        }

        // When every candidate clip is null, the character plays no sound.
        if (clip == null) return;

        _audioSource.pitch = pitch;
        _audioSource.PlayOneShot(clip);
    }

    void OnMessageTypingDone()
    {
        // The indicator shows that a click will now advance; Update and ShowNode hide it again.
        if (clickIndicator) clickIndicator.SetActive(true);
    }

    void OnChoiceTypingDone()
    {
        ShowChoices(currentNode.choices);
    }

    void OnOutcomeDone(DialogueNode node)
    {
        // outcomeDelay lets the last line stay readable before the window closes.
        // Kept as the typing coroutine, so closing or starting a dialogue stops it.
        typingCoroutine = StartCoroutine(DelayedFinish(node, node.outcomeDelay));
    }

    IEnumerator DelayedFinish(DialogueNode node, float delay)
    {
        // Closing first returns player control and clears the source before listeners run; the
        // Cutscene scene loads only after every listener has returned.
        yield return new WaitForSecondsRealtime(delay);

        CloseDialogue();
        OnDialogueFinished?.Invoke(node.outcome, node);

        if (node.outcome == DialogueOutcome.LoadCutscene)
        {
            SceneManager.LoadScene("Cutscene");
        }
    }

    void ShowChoices(List<DialogueChoice> choices)
    {
        // Clear previous buttons from the Content container
        foreach (Transform child in choicesContent)
            Destroy(child.gameObject);

        // Destroy takes effect at the end of the frame, so the old buttons still exist alongside
        // the new ones until then.
        choicesPanel.SetActive(true);
        int count = 0;
        foreach (DialogueChoice choice in choices)
        {
            count++;
            GameObject btnObj = Instantiate(choiceButtonPrefab, choicesContent);
            btnObj.SetActive(true);  // clone inherits inactive state from prefab
            TMP_Text btnText  = btnObj.GetComponentInChildren<TMP_Text>();
            if (btnText) btnText.text = choice.text;

            // A cost of zero or less, or no PlayerStats, leaves the button clickable; with a cost
            // of 50 and money of 30 it is greyed out.
            Button btn = btnObj.GetComponent<Button>();

            // Grey out if player cannot afford it
            if (choice.moneyCost > 0f && PlayerStats.Instance != null)
                btn.interactable = PlayerStats.Instance.money >= choice.moneyCost;

            // Each button keeps its own target id, and a click hides the panel and shows that
            // node.
            string nextId = choice.nextNodeId;
            btn.onClick.AddListener(() => {
                choicesPanel.SetActive(false);
                ShowNode(nextId);
            });
        }

        // Fallback when the node has no choices
        if (count == 0)
        {
            // With no choices, a single "..." button is created so the player can still leave the
            // node.
            GameObject btnObj = Instantiate(choiceButtonPrefab, choicesContent);
            btnObj.SetActive(true);
            TMP_Text btnText  = btnObj.GetComponentInChildren<TMP_Text>();
            if (btnText) btnText.text = "...";

            string fallbackNext = choices.Count > 0 ? choices[0].nextNodeId : null;
            btnObj.GetComponent<Button>().onClick.AddListener(() => {
                choicesPanel.SetActive(false);
                if (!string.IsNullOrEmpty(fallbackNext)) ShowNode(fallbackNext);
                else CloseDialogue();
            });
        }
    }
}

/// <summary>
/// Any type that returns a node for an id, or null when there is none, can drive the controller.
/// </summary>
public interface IDialogueSource
{
    DialogueNode GetNode(string id);
}

// ─── Standalone inline source — no MonoBehaviour required ──

public class InlineDialogueSource : IDialogueSource
{
    /// <summary>
    /// Stores the caller's list itself, so nodes added to that list later are visible to GetNode.
    /// </summary>
    private readonly List<DialogueNode> _nodes;
    public InlineDialogueSource(List<DialogueNode> nodes) { _nodes = nodes; }
    /// <summary>
    /// A linear search: with duplicate ids the first node wins, and an unknown id returns null.
    /// </summary>
    public DialogueNode GetNode(string id) => _nodes.Find(n => n.id == id);
}

// ─── Adapters — keep NPCs and Bandits decoupled from the DialogueUI ───────────

public class NPCDialogueAdapter : IDialogueSource
{
    private readonly IDialogueSource _source;
    public readonly string activeStartNodeId;

    /// <summary>
    /// The source and start id are fixed when the adapter is built, so a change of day takes effect
    /// only with a new adapter.
    /// </summary>
    public NPCDialogueAdapter(NPCDialogue d)
    {
        // Priority 1: top-level dialogueAsset — used regardless of day.
        if (d.dialogueAsset != null)
        {
            _source          = d.dialogueAsset;
            activeStartNodeId = d.dialogueAsset.startNodeId;
            return;
        }

        // Priority 2: day-conditional variants
        DayVariant v = d.GetMatchingVariant();

        if (v != null)
        {
            if (v.dialogueAsset != null)
            {
                _source          = v.dialogueAsset;
                activeStartNodeId = v.dialogueAsset.startNodeId;
            }
            else
            {
                // Variant nodes without an asset are searched with the same first-match lookup as
                // InlineDialogueSource.
                _source          = new InlineNodeSource(v.nodes);
                activeStartNodeId = v.startNodeId;
            }
        }
        else
        {
            // Priority 3: fallback inline nodes
            _source          = new InlineNodeSource(d.nodes);
            activeStartNodeId = d.startNodeId;
        }
    }

    /// <summary>
    /// Every lookup goes to the source chosen in the constructor.
    /// </summary>
    public DialogueNode GetNode(string id) => _source.GetNode(id);

    private class InlineNodeSource : IDialogueSource
    {
        private readonly List<DialogueNode> _nodes;
        public InlineNodeSource(List<DialogueNode> nodes) { _nodes = nodes; }
        public DialogueNode GetNode(string id) => _nodes.Find(n => n.id == id);
    }
}

public class BanditDialogueAdapter : IDialogueSource
{
    private readonly BanditDialogue _dialogue;

    public BanditDialogueAdapter(BanditDialogue d) { _dialogue = d; }

    public DialogueNode GetNode(string id)
    {
        // Looks in the asset first for each id; when there is no asset or the asset lacks the id,
        // the lookup falls back to BanditDialogue.GetNode.
        if (_dialogue.dialogueAsset != null)
        {
            DialogueNode node = _dialogue.dialogueAsset.GetNode(id);
            if (node != null) return node;
        }
        return _dialogue.GetNode(id);
    }
}
