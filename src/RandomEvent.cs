/*
 * Describes scripted random events as plain data and keeps one global catalogue of them. Each
 * RandomEvent carries a category, gating flags, a trigger probability and a list of EventChoice
 * options whose numeric fields are signed changes to stats. RandomEventData is a persistent
 * singleton that rebuilds the catalogue in Awake and looks events up by id. These types only store
 * and find events; they contain no rolling or applying logic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Categories group events by theme only; crisis and hyper gating uses separate flags, so
/// crisis_help is Social and hyper_burnout is Health.
/// </summary>
public enum EventCategory { Financial, Bandits, Health, Social, Work }

[System.Serializable]
public class EventChoice
{
    public string text;
    public string resultText;
    
    /// <summary>
    /// Effect fields default to 0, so any effect an entry leaves unset means no change; negative
    /// values subtract, as with paying the bill at moneyEffect -80.
    /// </summary>
    public float moneyEffect; 
    public float joyEffect;   
    public float energyEffect; 
    public float foodEffect;  
    public float healthEffect; 
    /// <summary>
    /// Debt is tracked apart from money: putting off the 80 bill adds 120 debt instead, and the
    /// loan gives +120 money against +220 debt, 100 more owed than received.
    /// </summary>
    public float debtEffect;  
    /// <summary>
    /// Only one choice sets this, resting after the injury, with a value of 4; these types define
    /// no unit for it.
    /// </summary>
    public float timeEffect;  
}

[System.Serializable]
public class RandomEvent
{
    public string id;
    public string title;
    public string description;
    public EventCategory category;
    /// <summary>
    /// Defaults to false, so entries that omit it, such as bandit_escort, count as not positive.
    /// </summary>
    public bool isPositive; // Positive or negative event
    /// <summary>
    /// Both flags default to false; only the two crisis entries set requiresCrisis, only the two
    /// hyper entries set requiresHyper, and no entry sets both.
    /// </summary>
    public bool requiresHyper;
    public bool requiresCrisis;
    /// <summary>
    /// Range only limits the Inspector slider; values assigned in code are not clamped. Catalogue
    /// values run from 0.3 (market_crash, injury) up to 1 for bandit_escort.
    /// </summary>
    [Range(0f, 1f)]
    public float triggerChance = 1f;
    /// <summary>
    /// Starts as an empty list so a new event never has null choices; catalogue entries hold one to
    /// three choices, so consumers cannot assume a fixed count.
    /// </summary>
    public List<EventChoice> choices = new List<EventChoice>();
}

public class RandomEventData : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy their own GameObject before
    /// building events, so one catalogue exists at a time.
    /// </summary>
    public static RandomEventData Instance;

    /// <summary>
    /// Public static delegate shared across scenes; it stays null until something subscribes, so
    /// raising it needs a null check, and any code can assign or invoke it.
    /// </summary>
    public static System.Action OnBanditEscortConfirmed;

    /// <summary>
    /// Public and serialized, but InitEvents clears it in Awake, so entries added in the Inspector
    /// are replaced by the 19 coded ones.
    /// </summary>
    public List<RandomEvent> allEvents = new List<RandomEvent>();

    void Awake()
    {
        // The surviving instance and its catalogue persist across scene loads; the return keeps a
        // duplicate from rebuilding the list on an object being destroyed.
        if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
        else { Destroy(gameObject); return; }
        InitEvents();
    }

    /// <summary>
    /// Linear search with case-sensitive string equality, returning the first match or null:
    /// GetEvent("injury") finds the ankle event, GetEvent("Injury") returns null. A duplicate id
    /// would hide the later entry.
    /// </summary>
    public RandomEvent GetEvent(string id)
    {
        return allEvents.Find(e => e.id == id);
    }

    void InitEvents()
    {
        // The list keeps insertion order, grouped by theme; ids must stay unique for GetEvent to
        // reach each entry.
        allEvents.Clear();

        // Финансы
        allEvents.Add(new RandomEvent {
            id = "found_money", title = "Lucky Find!", isPositive = true, description = "You found a banknote on the street. Looks like someone dropped it.", category = EventCategory.Financial, triggerChance = 0.6f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Keep it", resultText = "Extra cash. You try not to think about whose it was.", moneyEffect = 50, joyEffect = -5 },
                new EventChoice { text = "Hand it in to the police", resultText = "The right thing. Feels genuinely good.", joyEffect = 25, energyEffect = -8 }
            }
        });

        // Deferring costs more than paying: 80 now versus 120 added to debt, with a larger joy
        // penalty.
        allEvents.Add(new RandomEvent {
            id = "unexpected_bill", title = "Unexpected Bill", isPositive = false, description = "A utility bill arrived. The amount is higher than usual.", category = EventCategory.Financial, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Pay it now", resultText = "Done. At least it's off your mind.", moneyEffect = -80, joyEffect = 5 },
                new EventChoice { text = "Put it off", resultText = "It'll only get worse. You know it.", debtEffect = 120, joyEffect = -15 }
            }
        });

        allEvents.Add(new RandomEvent {
            id = "market_crash", title = "Market Crash", isPositive = false, description = "Economic crisis. Employers have temporarily cut wages.", category = EventCategory.Financial, triggerChance = 0.3f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Tighten the belt", resultText = "Beans and tap water for a week.", moneyEffect = -60, joyEffect = -20, energyEffect = -15 },
                new EventChoice { text = "Take a loan", resultText = "Breathing room now. Pain later.", moneyEffect = 120, debtEffect = 220 }
            }
        });

        // Both choices raise money; treating yourself trades 120 of the 200 for 35 more joy (80
        // money, 40 joy versus 200 money, 5 joy).
        allEvents.Add(new RandomEvent {
            id = "bonus_at_work", title = "Bonus!", isPositive = true, description = "Your boss noticed your effort and gave you a bonus.", category = EventCategory.Financial, triggerChance = 0.4f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Save it", resultText = "Debt won't pay itself.", moneyEffect = 200, joyEffect = 5 },
                new EventChoice { text = "Treat yourself", resultText = "First decent meal in weeks. Worth every cent.", moneyEffect = 80, joyEffect = 40 }
            }
        });

        // Бандиты
        allEvents.Add(new RandomEvent {
            id = "bandit_escort", title = "The Bandits Are Here", description = "Men in black have shown up. Time to pay your debts.", category = EventCategory.Bandits, triggerChance = 1f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Go with them", resultText = "No way out..." }
            }
        });

        // Unlike bandit_escort above, which has chance 1 and a single choice with no effects, this
        // warning only shifts joy, energy or health.
        allEvents.Add(new RandomEvent {
            id = "bandit_warning", title = "A Warning", isPositive = false, description = "A stranger hinted that you should hurry up with repaying your debt.", category = EventCategory.Bandits, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Take note", resultText = "You write it down. Need to earn faster.", joyEffect = -10, energyEffect = 5 },
                new EventChoice { text = "Ignore it", resultText = "You try to forget. The knot in your stomach stays.", healthEffect = -10, joyEffect = -5 }
            }
        });

        // Здоровье
        allEvents.Add(new RandomEvent {
            id = "mild_illness", title = "Feeling Unwell", isPositive = false, description = "You woke up with a headache and a sore throat.", category = EventCategory.Health, triggerChance = 0.4f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Buy medicine", resultText = "Feeling a bit better. Expensive fix.", moneyEffect = -35, healthEffect = 20 },
                new EventChoice { text = "Push through it", resultText = "Rough. Your body is running on empty.", healthEffect = -20, energyEffect = -25 }
            }
        });

        // A single-choice entry like bandit_escort, and both of its effects are positive.
        allEvents.Add(new RandomEvent {
            id = "good_sleep", title = "Great Sleep", isPositive = true, description = "You slept better than ever. Feeling energized.", category = EventCategory.Health, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Excellent!", resultText = "The day is off to a great start.", energyEffect = 20, joyEffect = 10 }
            }
        });

        // The only choice with a timeEffect is here; pushing through instead earns 70 money for a
        // 30 health loss.
        allEvents.Add(new RandomEvent {
            id = "injury", title = "Injury", isPositive = false, description = "You twisted your ankle on the way. It hurts and slows you down.", category = EventCategory.Health, triggerChance = 0.3f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Rest at home", resultText = "Smart. Body needs time.", healthEffect = 10, energyEffect = -30, timeEffect = 4 },
                new EventChoice { text = "Push through", resultText = "Worked through the pain. Every step hurt.", healthEffect = -30, moneyEffect = 70 }
            }
        });
        
        // Соц
        allEvents.Add(new RandomEvent {
            id = "friend_visit", title = "Friend Visit", isPositive = true, description = "An old friend dropped by. You had a good time together.", category = EventCategory.Social, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Spend the evening together", resultText = "Needed that. Forgot how good it feels to laugh.", joyEffect = 35, energyEffect = -15 },
                new EventChoice { text = "Say you're busy", resultText = "Debt first. You'll catch up later... maybe.", joyEffect = -10, energyEffect = 5 }
            }
        });

        // The only three-choice event; calling the police is the one option that restores energy,
        // at a money cost of 25.
        allEvents.Add(new RandomEvent {
            id = "neighbor_conflict", title = "Neighbor Conflict", isPositive = false, description = "The neighbor is making noise again at night. It's throwing you off.", category = EventCategory.Social, triggerChance = 0.4f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Talk it out calmly", resultText = "He agreed, reluctantly. You can sleep now.", joyEffect = -5, energyEffect = -10 },
                new EventChoice { text = "Call the police", resultText = "Quiet at last. But the hallway is awkward now.", moneyEffect = -25, energyEffect = 15, joyEffect = -8 },
                new EventChoice { text = "Ignore it", resultText = "Another sleepless night. You feel it in every bone.", energyEffect = -25, joyEffect = -15 }
            }
        });

        // Both choices trade energy for joy; the glad option is about three times larger in both.
        allEvents.Add(new RandomEvent {
            id = "street_help", title = "Helped a Stranger", isPositive = true, description = "You helped an elderly woman carry her bags on the street.", category = EventCategory.Social, triggerChance = 0.4f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Help gladly", resultText = "Warm feeling. Worth every step.", joyEffect = 20, energyEffect = -12 },
                new EventChoice { text = "Help out of politeness", resultText = "Done. Small kindness.", joyEffect = 7, energyEffect = -4 }
            }
        });

        // Работа
        allEvents.Add(new RandomEvent {
            id = "work_mistake", title = "Work Mistake", isPositive = false, description = "You made an error on a task. Your boss is unhappy.", category = EventCategory.Work, triggerChance = 0.4f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Own it and fix it", resultText = "Respect maintained. You stayed late to fix it.", joyEffect = -10, energyEffect = -20 },
                new EventChoice { text = "Blame a coworker", resultText = "Got away with it. Can't look them in the eye.", joyEffect = -30, moneyEffect = 40 }
            }
        });

        // Accepting swaps 35 energy for 130 money; declining gains energy and joy with no money
        // change.
        allEvents.Add(new RandomEvent {
            id = "overtime_offer", title = "Overtime Offer", isPositive = true, description = "You were offered extra work after your shift.", category = EventCategory.Work, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Accept", resultText = "Wallet heavier. Legs barely working.", moneyEffect = 130, energyEffect = -35 },
                new EventChoice { text = "Decline", resultText = "Rest is worth more right now.", joyEffect = 12, energyEffect = 15 }
            }
        });

        // Helping is the only choice here that changes three stats at once.
        allEvents.Add(new RandomEvent {
            id = "coworker_help", title = "Coworker Needs Help", isPositive = true, description = "A coworker is stuck on a task and asks you to help out.", category = EventCategory.Work, triggerChance = 0.4f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Help them", resultText = "Problem solved together. They covered your coffee.", joyEffect = 15, moneyEffect = 20, energyEffect = -15 },
                new EventChoice { text = "Decline", resultText = "Your tasks first. Feels a little cold though.", energyEffect = 10, joyEffect = -10 }
            }
        });

        // Кризис
        allEvents.Add(new RandomEvent {
            id = "crisis_opportunity", title = "A Chance in Hard Times", isPositive = true, description = "When everything goes wrong, sometimes an unexpected chance appears.", category = EventCategory.Financial, requiresCrisis = true, triggerChance = 0.6f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Take the chance", resultText = "Luck smiled on you.", moneyEffect = 150, joyEffect = 20, energyEffect = -10 },
                new EventChoice { text = "Don't risk it", resultText = "Playing it safe. At least you rested.", joyEffect = 5, energyEffect = 10 }
            }
        });

        // The category is Social, so requiresCrisis, not the category, is what marks this as a
        // crisis event.
        allEvents.Add(new RandomEvent {
            id = "crisis_help", title = "Help Out of Nowhere", isPositive = true, description = "A stranger noticed your struggles and offered to help.", category = EventCategory.Social, requiresCrisis = true, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Accept the help", resultText = "Sometimes people are kind.", moneyEffect = 80, joyEffect = 25 },
                new EventChoice { text = "Refuse out of pride", resultText = "You'll manage. Probably.", joyEffect = -15, healthEffect = -5 }
            }
        });

        // Гипер
        allEvents.Add(new RandomEvent {
            id = "hyper_burnout", title = "On the Edge of Burnout", isPositive = false, description = "You've been performing too well. Your body is demanding a break.", category = EventCategory.Health, requiresHyper = true, triggerChance = 0.7f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Take a break", resultText = "Your body thanks you.", healthEffect = 15, joyEffect = 10, energyEffect = -15 },
                new EventChoice { text = "Keep pushing", resultText = "You're holding on... for now.", moneyEffect = 80, energyEffect = -40, healthEffect = -25 }
            }
        });

        // The largest single money gain in the catalogue at 250; passing gives up the money for 10
        // joy and 10 energy.
        allEvents.Add(new RandomEvent {
            id = "hyper_windfall", title = "Unexpected Windfall", isPositive = true, description = "Your positive energy attracted an unexpected opportunity.", category = EventCategory.Financial, requiresHyper = true, triggerChance = 0.5f,
            choices = new List<EventChoice> {
                new EventChoice { text = "Go for it", resultText = "The stars aligned!", moneyEffect = 250, joyEffect = 15, energyEffect = -10 },
                new EventChoice { text = "Pass on it", resultText = "Peace of mind is worth more right now.", joyEffect = 10, energyEffect = 10 }
            }
        });
    }
}
