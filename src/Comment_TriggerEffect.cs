/*
 * Calls ShowMessagesAndComplete with probability chance when the player triggers an effect whose
 * effectCategory equals the configured one; an empty effectCategory accepts every effect.
 */
using UnityEngine;

public class Comment_TriggerEffect : Comment {
    [SerializeField]
    public string effectCategory = "snowman_hat";
    /// <summary>
    /// The default of 0.5 gives roughly even odds for each matching trigger.
    /// </summary>
    public float chance = 0.5f;

    protected void OnPlayerTriggerEffect(Player player, EffectTrigger effectTrigger)
    {
        if (string.IsNullOrEmpty(effectCategory) || effectTrigger.effectCategory == effectCategory)
        {
            if (UnityEngine.Random.value <= chance)
            {
                ShowMessagesAndComplete();
            }
        }
    }

    void OnEnable()
    {
        EffectTrigger.OnPlayerTriggerEffect += OnPlayerTriggerEffect;
    }

    void OnDisable()
    {
        EffectTrigger.OnPlayerTriggerEffect -= OnPlayerTriggerEffect;
    }
}
