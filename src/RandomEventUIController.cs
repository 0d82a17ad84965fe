/*
 * Shows one random event in a window that survives scene loads. ShowAfterTravel or a direct call
 * to ShowEvent fills in the texts and builds one button per choice, and hides the close button
 * until a choice is made. Choose applies the effects to PlayerStats, removes the buttons and shows
 * the result. The current field carries the shown event from ShowEvent to Choose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Persistent random event window: title, text and one button per choice; a choice applies its
/// effects to PlayerStats and shows its result text until the window is closed.
/// </summary>
public class RandomEventUIController : MonoBehaviour
{
    public static RandomEventUIController Instance;

    [Header("Window")]
    public GameObject eventPanel;
    public TMP_Text titleText;
    public TMP_Text descriptionText;
    public TMP_Text resultText;
    public Button closeButton;

    [Header("Choices")]
    public Transform choicesContent;
    public Button choiceButtonPrefab;   // inactive template

    private readonly List<Button> choiceButtons = new List<Button>();
    private RandomEvent current;

    void Awake()
    {
        // A duplicate from a later scene load destroys its whole object, so Instance stays on the
        // first window.
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); }
    }

    void Start()
    {
        eventPanel.SetActive(false);
        closeButton.onClick.AddListener(() => eventPanel.SetActive(false));
        AudioManager.AddClickSound(closeButton);
    }

    public bool IsShowing() => eventPanel.activeSelf;

    /// <summary>
    /// On quota day the bandits' escort; otherwise an ordinary event picked at random, which shows
    /// only if it passes its triggerChance.
    /// </summary>
    public void ShowAfterTravel()
    {
        if (RandomEventData.Instance == null || PlayerStats.Instance == null) return;

        // Pending bandits take priority: the escort shows every time, with no triggerChance roll.
        if (PlayerStats.Instance.banditsPending)
        {
            ShowEvent(RandomEventData.Instance.GetEvent("bandit_escort"));
            return;
        }

        List<RandomEvent> ordinary = RandomEventData.Instance.allEvents.FindAll(
            e => e.id != "bandit_escort" && !e.requiresHyper && !e.requiresCrisis);
        if (ordinary.Count == 0) return;

        RandomEvent picked = ordinary[Random.Range(0, ordinary.Count)];
        // Random.value lies in 0..1, so a triggerChance of 0.3 shows the picked event about 30% of
        // the time; a failed roll shows nothing and picks no other event.
        if (Random.value < picked.triggerChance) ShowEvent(picked);
    }

    public void ShowEvent(RandomEvent ev)
    {
        current = ev;
        eventPanel.SetActive(true);
        titleText.text = ev.title;
        descriptionText.text = ev.description;
        resultText.text = "";
        // The close button stays hidden until Choose reveals it, so the window can't be dismissed
        // without choosing.
        closeButton.gameObject.SetActive(false);

        ClearChoices();
        foreach (EventChoice choice in ev.choices)
        {
            Button btn = Instantiate(choiceButtonPrefab, choicesContent);
            btn.gameObject.SetActive(true);
            btn.GetComponentInChildren<TMP_Text>().text = choice.text;
            // Each pass of foreach has its own choice variable, so every button's lambda keeps its
            // own choice.
            btn.onClick.AddListener(() => Choose(choice));
            AudioManager.AddClickSound(btn);
            choiceButtons.Add(btn);
        }

        AudioManager.Instance?.PlaySFX(AudioManager.Instance.randomEventOpen);
    }

    void Choose(EventChoice choice)
    {
        PlayerStats.Instance?.ApplyEffects(choice.moneyEffect, choice.joyEffect, choice.energyEffect,
            choice.foodEffect, choice.healthEffect, choice.timeEffect, choice.debtEffect);

        ClearChoices();
        resultText.text = choice.resultText;
        closeButton.gameObject.SetActive(true);

        // Effects are already applied when this fires, so listeners see the updated stats.
        if (current.id == "bandit_escort") RandomEventData.OnBanditEscortConfirmed?.Invoke();
    }

    void ClearChoices()
    {
        // Unity destroys the objects only at frame end, but the list is cleared now so it holds
        // just the new buttons.
        foreach (Button btn in choiceButtons) Destroy(btn.gameObject);
        choiceButtons.Clear();
    }
}
