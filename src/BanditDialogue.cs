/*
 * Defines a debt-collection conversation as a graph of nodes linked by string ids, and acts on how
 * it ends. Awake builds the fixed nodes once. GetNode serves nodes by id: a few ids are rebuilt on
 * every call so their text and costs follow the current PlayerStats and PerkManager state, and all
 * others come from the fixed list. StartTalk subscribes to DialogueUIController's finished event
 * and hands itself over as the node source. OnTalkFinished then unsubscribes, settles the weekly
 * quota according to the outcome, advances the week and loads the next scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// In this file, Message nodes move on through nextNodeId, Choice nodes carry a choices list, and
/// Outcome nodes carry an outcome with a null nextNodeId.
/// </summary>
public enum DialogueNodeType { Message, Choice, Outcome }

/// <summary>
/// OnTalkFinished acts only on Death, PayDebt, DebtReduced, PayReduced and GetExtension; None,
/// OpenShop and LoadCutscene hit its default branch and return without advancing the week.
/// </summary>
public enum DialogueOutcome
{
    None, OpenShop, GetExtension, PayReduced, DebtReduced, PayDebt, Death, LoadCutscene
}

// ---------------------------------------------------------------
// DialogueChoice
// ---------------------------------------------------------------
[System.Serializable]
public class DialogueChoice
{
    public string text;
    public string nextNodeId;
    /// <summary>
    /// Set from the weekly quota by the "Pay up", "Half now" and "Pay partial" choices; every other
    /// choice leaves it at 0.
    /// </summary>
    public float  moneyCost;
    // effects are not on the choice — they live on the destination node
}

// ---------------------------------------------------------------
// DialogueNode
// ---------------------------------------------------------------
[System.Serializable]
public class DialogueNode
{
    [Header("Identity")]
    public string id;
    public string speakerName;
    [TextArea(2, 6)] public string text;
    public AudioClip voiceClip;

    [Header("Navigation")]
    public DialogueNodeType type;
    public string nextNodeId;                    // Message nodes

    [Header("Outcome  (Outcome nodes only)")]
    public DialogueOutcome outcome;

    // ---------------------------------------------------------------
    // Effects — applied when this Outcome node fires (stats change)
    // ---------------------------------------------------------------
    [Header("Effects  (applied when this Outcome fires)")]
    public float moneyEffect;
    public float joyEffect;
    public float energyEffect;
    public float foodEffect;
    public float healthEffect;
    public float timeEffect;
    public float debtEffect;

    /// <summary>
    /// The "You" nodes get the player pitch, set either in BuildDialogue or in the on-demand
    /// builders; all other nodes keep 1.
    /// </summary>
    [Range(0.5f, 2f)] public float voicePitch = 1f;

    public List<DialogueChoice> choices = new();

    [Header("Outcome Timing")]
    public float outcomeDelay = 1.5f; // seconds of silence before effects apply

    /// <summary>
    /// Stays 1 unless set. It is 1.15 on ext_confirm, 1.05 on master_ext, and 0.95 or 0.97 on the
    /// two debt-reduction endings, so a 1000 debt scaled by 1.15 becomes 1150.
    /// </summary>
    public float debtMultiplier = 1f;
}

// ---------------------------------------------------------------
// BanditDialogue
// ---------------------------------------------------------------
public class BanditDialogue : MonoBehaviour
{
    /// <summary>
    /// Singleton; Awake keeps the first instance and destroys any later copy.
    /// </summary>
    public static BanditDialogue Instance;

    [Header("Dialogue Asset  (assign to write dialogue in Inspector — overrides built-in nodes)")]
    public DialogueAsset dialogueAsset;

    [Header("Typing Sound")]
    public AudioClip typingClip;
    [Range(0.5f, 2f)] public float typingPitch = 0.9f;

    [Header("Player Voice (plays once per hero node)")]
    public AudioClip playerVoiceClip;
    [Range(0.5f, 2f)] public float playerVoicePitch = 1f;

    [Header("Built-in nodes  (used only when no asset assigned)")]
    public List<DialogueNode> nodes = new();

    private InteractableObject talkingTo;

    /// <summary>
    /// The first instance survives scene loads. A duplicate destroys its own object and returns
    /// before BuildDialogue, so the surviving node list is not rebuilt. The return matters because
    /// Destroy only takes effect at the end of the frame.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else { Destroy(gameObject); return; }

        BuildDialogue();
    }

    /// <summary>
    /// Clear discards anything entered into nodes in the Inspector, so the list always holds
    /// exactly the nodes added below.
    /// </summary>
    void BuildDialogue()
    {
        nodes.Clear();

        // start
        Add("start", "Pedro", "So you showed up. Good.",
            DialogueNodeType.Message, "start_2");
        // "main_choice" is never added to the list; GetNode builds it on demand from current stats
        // and perks.
        Add("start_2", "Pedro", "You know why you're here. Do you have the money?",
            DialogueNodeType.Message, "main_choice");

        // Hero responses
        Add("you_ext",          "You", "I need more time.",                  DialogueNodeType.Message, "ext_ask");
        Add("you_half",         "You", "I can pay half now.",                DialogueNodeType.Message, "reduced_ask");
        Add("you_broke",        "You", "I don't have it.",                   DialogueNodeType.Message, "no_money");
        Add("you_master_ask",   "You", "I have a proposition for you.",      DialogueNodeType.Message, "master_ask");
        Add("you_master_ext",   "You", "Give me one week. Only 5% interest.",DialogueNodeType.Message, "master_ext");
        Add("you_debt_intro",   "You", "I want to talk about the total debt.",DialogueNodeType.Message, "debt_intro");
        Add("you_debt_rejected","You", "Never mind. Here's the money.",      DialogueNodeType.Message, "debt_rejected");

        // no money
        Add("no_money",       "Pedro",  "Wrong answer.",               DialogueNodeType.Message, "no_money_2");
        Add("no_money_2",     "Bandit", "*closes in*",                 DialogueNodeType.Message, "no_money_death");
        // Outcome node with a null next id; its Death outcome makes OnTalkFinished load the bad
        // ending.
        Add("no_money_death", "Pedro",  "Shouldn't have come empty-handed.", DialogueNodeType.Outcome, null, DialogueOutcome.Death);

        Add("ext_ask",
            "Pedro",
            "More time? Fine. But your debt grows by 15%.",
            DialogueNodeType.Message, "ext_confirm");

        // Built directly rather than through Add, with every effect at zero except debtMultiplier.
        // The 1.15 matches the 15% named in ext_ask's text.
        nodes.Add(new DialogueNode
        {
            id          = "ext_confirm",
            speakerName = "Pedro",
            text        = "Come back in a week. Don't be late.",
            type        = DialogueNodeType.Outcome,
            outcome     = DialogueOutcome.GetExtension,
            // effects live on the DESTINATION node (this one) — no duplication on the choice
            debtMultiplier = 1.15f
        });

        Add("reduced_ask", "Pedro", "Half? You've got nerve... Fine.",
            DialogueNodeType.Message, "reduced_confirm");
        // The positional 5f lands on joyEffect, the first optional float after outcome. The 2%
        // named in the text is applied separately in OnTalkFinished's PayReduced branch.
        Add("reduced_confirm", "Pedro", "I'll add 2% to what's left. Don't make a habit of this.",
            DialogueNodeType.Outcome, null, DialogueOutcome.PayReduced, 5f);

        // ---------------------------------------------------------------
        // Master Negotiation
        // ---------------------------------------------------------------
        Add("master_ask", "Pedro", "A proposition? Let's hear it.",
            DialogueNodeType.Message, "master_choice");

        // The 10f is again joyEffect, double the 5f given by the basic reduced-pay path.
        Add("master_reduced", "Pedro", "Deal. 2% gets added to the remainder. Don't push it.",
            DialogueNodeType.Outcome, null, DialogueOutcome.PayReduced, 10f);   // master bonus

        // The three zeros fill joy, energy and money, which leaves 1.05 as the debt multiplier.
        Add("master_ext", "Pedro", "One week. Only 5% interest. Don't disappoint.",
            DialogueNodeType.Outcome, null, DialogueOutcome.GetExtension, 0f, 0f, 0f, 1.05f);


        // ---------------------------------------------------------------
        // Debt negotiation — human choice layer
        Add("debt_intro", "Pedro", "The total debt. You've got nerve even bringing that up.",
            DialogueNodeType.Message, "debt_intro_2");

        Add("debt_intro_2", "Pedro", "Give me one reason I shouldn't just end this conversation.",
            DialogueNodeType.Message, "debt_choice");

        // Track record path
        Add("debt_track", "You", "I've shown up every single week. On time. That has to mean something to you.",
            DialogueNodeType.Message, "debt_track_2");

        Add("debt_track_2", "Pedro", "...",
            DialogueNodeType.Message, "debt_track_3");

        Add("debt_track_3", "Pedro", "You know what, it does. Most people I deal with run. You didn't.",
            DialogueNodeType.Message, "debt_track_4");

        // Joy 15 and a debt multiplier of 0.95. The DebtReduced outcome still deducts the full
        // quota in OnTalkFinished, which matches the text.
        Add("debt_track_4", "Pedro", "Five percent. Off the total. You still pay this week's quota. And you don't mention this again.",
            DialogueNodeType.Outcome, null, DialogueOutcome.DebtReduced, 15f, 0f, 0f, 0.95f);

        // Streetwise bluff
        Add("debt_bluff", "You", "At this rate I'll be paying the rest of my life. That's not good for either of us.",
            DialogueNodeType.Message, "debt_bluff_2");

        Add("debt_bluff_2", "Pedro", "Smart angle.",
            DialogueNodeType.Message, "debt_bluff_3");

        // Joy 8 and a 0.97 multiplier, a smaller cut than the track-record path.
        Add("debt_bluff_3", "Pedro", "Three percent. Off the total. This week's quota still stands. Don't push further.",
            DialogueNodeType.Outcome, null, DialogueOutcome.DebtReduced, 8f, 0f, 0f, 0.97f);

        // Rejected
        Add("debt_rejected", "Pedro", "Bold move. Wrong one.",
            DialogueNodeType.Message, "debt_rejected_2");

        // The PayDebt outcome deducts the full quota in OnTalkFinished, just as paying up normally
        // does.
        Add("debt_rejected_2", "Pedro", "Pay the quota. We're done talking.",
            DialogueNodeType.Outcome, null, DialogueOutcome.PayDebt);

        
        // Runs inside Awake, so only a clip already assigned in the Inspector is used, and only
        // nodes added above with speaker "You" receive it. The on-demand "You" nodes set their
        // voice themselves.
        if (playerVoiceClip != null)
        {
            foreach (var node in nodes)
            {
                if (node.speakerName == "You")
                {
                    node.voiceClip   = playerVoiceClip;
                    node.voicePitch  = playerVoicePitch;
                }
            }
        }
    }

    /// <summary>
    /// Wired to Pedro's InteractableObject.OnInteract in the Bandit scene: his talk starts at
    /// "start", and its outcome is acted on when it ends.
    /// </summary>
    public void StartTalk(InteractableObject pedro)
    {
        // Kept so OnTalkFinished can end this interaction.
        talkingTo = pedro;
        DialogueUIController.Instance.SetTypingSound(typingClip, typingPitch);
        // Subscribed before StartDialogue so that the finish event is caught. OnTalkFinished
        // removes the handler, so each talk adds one handler and removes it again.
        DialogueUIController.Instance.OnDialogueFinished += OnTalkFinished;
        DialogueUIController.Instance.StartDialogue(this);
    }

    /// <summary>
    /// PlayerStats has already applied the node's own effects, its debtMultiplier included, since
    /// it listens from its Start. Every deal ends the week; Death ends the game.
    /// </summary>
    private void OnTalkFinished(DialogueOutcome outcome, DialogueNode node)
    {
        // Unsubscribing first keeps handlers from piling up across weeks, since this object
        // survives scene loads.
        DialogueUIController.Instance.OnDialogueFinished -= OnTalkFinished;
        talkingTo?.EndInteraction();

        // Deductions below are not clamped, so money can go negative.
        PlayerStats s = PlayerStats.Instance;
        switch (outcome)
        {
            // Returns before the week advances, so no stats change here.
            case DialogueOutcome.Death:
                SceneManager.LoadScene("BadEnding");
                return;
            case DialogueOutcome.PayDebt:
            case DialogueOutcome.DebtReduced:
                // Example: with quota 500, money 800 and debt 3000, money becomes 300 and debt
                // becomes 2500.
                s.money     -= s.weeklyQuota;
                s.totalDebt -= s.weeklyQuota;
                break;
            case DialogueOutcome.PayReduced:
                // Example: with quota 500 and a fraction of 0.5, paid is 250, and a debt of 3000
                // becomes (3000 − 250) × 1.02 = 2805.
                float paid = s.weeklyQuota * PerkManager.Instance.GetNegotiationFraction();
                s.money     -= paid;
                s.totalDebt  = (s.totalDebt - paid) * 1.02f;
                break;
            // No payment is made here; any debt growth comes only from the node's debtMultiplier.
            case DialogueOutcome.GetExtension:
                break;
            // Unhandled outcomes return without ending the week or changing scene.
            default:
                return;
        }

        // Every handled deal ends the week. Example: a quota of 500 with a growth of 100 becomes
        // 600. A debt at or below zero leads to the good ending instead of the house.
        s.weekNumber++;
        s.weeklyQuota     += s.quotaGrowthPerWeek;
        s.daysUntilBandits = 7;
        s.banditsPending   = false;
        SceneManager.LoadScene(s.totalDebt <= 0f ? "GoodEnding" : "House");
    }

    /// <summary>
    /// The dynamic ids are checked first and rebuilt on every call, so amounts and perk choices
    /// reflect stats at the moment the node is shown. List.Find returns null for an unknown or null
    /// id.
    /// </summary>
    public DialogueNode GetNode(string id)
    {
        if (id == "main_choice")    return BuildMainChoice();
        if (id == "master_choice")  return BuildMasterChoice();
        if (id == "debt_choice")    return BuildDebtChoice();
        if (id == "you_pay_full")   return BuildYouPayFull();
        if (id == "you_master_reduced") return BuildYouMasterReduced();
        if (id == "pay_full")            return BuildPayFull();
        return nodes.Find(n => n.id == id);
    }

    /// <summary>
    /// When PlayerStats is missing, a quota of 500 and a debt of 999 are used. Example: debt 400
    /// and quota 500 give 400 − 500 ≤ 0, so debtFree is true, the line is empty and the outcome
    /// fires without delay.
    /// </summary>
    DialogueNode BuildPayFull()
    {
        float amount = PlayerStats.Instance != null
            ? PlayerStats.Instance.weeklyQuota : 500f;

        bool debtFree = (PlayerStats.Instance != null
            ? PlayerStats.Instance.totalDebt : 999f) - amount <= 0;

        return new DialogueNode {
            id            = "pay_full",
            speakerName   = "Pedro",
            text          = debtFree ? "" : "Good. See you next week.",  // hidden when debt-free
            type          = DialogueNodeType.Outcome,
            outcome       = DialogueOutcome.PayDebt,
            outcomeDelay  = debtFree ? 0f : 1.5f
        };
    }

    /// <summary>
    /// Player line leading to pay_full. F0 rounds the amount to a whole number, so 512.6 is shown
    /// as "513".
    /// </summary>
    DialogueNode BuildYouPayFull()
    {
        float amount = PlayerStats.Instance != null
            ? PlayerStats.Instance.weeklyQuota : 500f;
        return new DialogueNode
        {
            id           = "you_pay_full",
            speakerName  = "You",
            text         = $"Here's the money, {amount:F0}$.",
            type         = DialogueNodeType.Message,
            nextNodeId   = "pay_full",
            voiceClip    = playerVoiceClip,
            voicePitch   = playerVoicePitch
        };
    }

    DialogueNode BuildYouMasterReduced()
    {
        float amount   = PlayerStats.Instance != null
            ? PlayerStats.Instance.weeklyQuota : 500f;
        float fraction = PerkManager.Instance != null
            ? PerkManager.Instance.GetNegotiationFraction() : 0.5f;

        return new DialogueNode
        {
            id           = "you_master_reduced",
            speakerName  = "You",
            text         = $"I'll pay {amount * fraction:F0}$ now. No questions asked.",
            type         = DialogueNodeType.Message,
            nextNodeId   = "master_reduced",
            voiceClip    = playerVoiceClip,
            voicePitch   = playerVoicePitch
        };
    }

    DialogueNode BuildMainChoice()
    {
        float amount = PlayerStats.Instance != null
            ? PlayerStats.Instance.weeklyQuota : 500f;

        var node = new DialogueNode
        {
            id          = "main_choice",
            speakerName = "Pedro",
            text        = "Well?",
            type        = DialogueNodeType.Choice
        };

        node.choices.Add(new DialogueChoice
            { text = "Pay up.", nextNodeId = "you_pay_full", moneyCost = amount });

        // At most one perk choice is added. Master is checked before Advanced, and Advanced before
        // Basic, so the highest unlocked tier wins. Without PerkManager, only the two fixed
        // choices appear.
        if (PerkManager.Instance != null)
        {
            //  Master unlocks the new choice layer; just routes to it
            if (PerkManager.Instance.HasMasterNegotiation())
                node.choices.Add(new DialogueChoice
                    { text = "A proposition.", nextNodeId = "you_master_ask" });
            else if (PerkManager.Instance.IsUnlocked(PerkType.AdvancedNegotiation))
                node.choices.Add(new DialogueChoice
                    { text = "Half now.", nextNodeId = "you_half", moneyCost = amount * 0.5f });
            else if (PerkManager.Instance.HasBasicNegotiation())
                node.choices.Add(new DialogueChoice
                    { text = "More time.", nextNodeId = "you_ext" });
        }

        node.choices.Add(new DialogueChoice
            { text = "I don't have it.", nextNodeId = "you_broke" });

        return node;
    }

    /// <summary>
    /// Uses the same quota and fraction fallbacks as BuildYouMasterReduced, so the choice cost
    /// matches the amount the player then states.
    /// </summary>
    DialogueNode BuildMasterChoice()
    {
        float amount   = PlayerStats.Instance != null
            ? PlayerStats.Instance.weeklyQuota : 500f;
        float fraction = PerkManager.Instance != null
            ? PerkManager.Instance.GetNegotiationFraction() : 0.5f;

        var node = new DialogueNode
        {
            id          = "master_choice",
            speakerName = "Pedro",
            text        = "What do you propose?",
            type        = DialogueNodeType.Choice
        };

        // Three fixed choices: partial payment, a 5% extension, or the debt-reduction branch.
        node.choices.Add(new DialogueChoice
            { text = "Pay partial.", nextNodeId = "you_master_reduced",
              moneyCost = amount * fraction });

        node.choices.Add(new DialogueChoice
            { text = "One more week.", nextNodeId = "you_master_ext" });

        node.choices.Add(new DialogueChoice
            { text = "About the debt.", nextNodeId = "you_debt_intro" });

        return node;
    }

    /// <summary>
    /// Builds the same three choices every time and reads no stats.
    /// </summary>
    DialogueNode BuildDebtChoice()
    {
        var node = new DialogueNode
        {
            id          = "debt_choice",
            speakerName = "You",
            text        = "...",
            type        = DialogueNodeType.Choice
        };

        // Human choice layer — player decides which angle to use
        node.choices.Add(new DialogueChoice
            { text = "Every week.",
              nextNodeId = "debt_track" });

        node.choices.Add(new DialogueChoice
            { text = "Forever?",
              nextNodeId = "debt_bluff" });     // streetwise

        // Always shown but discourages it
        node.choices.Add(new DialogueChoice
            { text = "Forget it.",
              nextNodeId = "you_debt_rejected" });

        return node;
    }

    /// <summary>
    /// Optional floats fill joy, energy, money and then debtMultiplier, in that order, so
    /// positional calls must keep this order. Food, health, time and debt effects stay 0,
    /// voicePitch stays 1 and outcomeDelay stays 1.5.
    /// </summary>
    void Add(string id, string speaker, string text, DialogueNodeType type,
             string next, DialogueOutcome outcome = DialogueOutcome.None,
             float joyEffect = 0f, float energyEffect = 0f, float moneyEffect = 0f,
             float debtMultiplier = 1f)
    {
        nodes.Add(new DialogueNode
        {
            id=id, speakerName=speaker, text=text, type=type,
            nextNodeId=next, outcome=outcome,
            joyEffect=joyEffect, energyEffect=energyEffect,
            moneyEffect=moneyEffect, debtMultiplier=debtMultiplier
        });
    }
}
