/*
 * Counts uses of boost triggers by Player.Instance when its category, its flame ignition level and
 * every listed attachment category all pass. Counted uses must also be at least
 * minTimeBetweenTriggers seconds apart.
 */
using System;
using UnityEngine;
public class Challenge_UseBoostTrigger : Challenge_Count
{
    [Serializable]
    public class BoostTriggerRequirements
    {
        public string playerCategory;

        public string[] attachmentCategories;

        public FlamePowerup.Level minIgnitionLevel = FlamePowerup.Level.Yellow;

        public float minTimeBetweenTriggers = 3f;
    }

    public BoostTriggerRequirements boostTriggerRequirements;

    /// <summary>
    /// Holds the Time.time of the last counted use; zero means nothing has been counted since
    /// OnEnable.
    /// </summary>
    private float m_lastTriggerTime;

    private void OnUseBoostTrigger()
    {
        Player instance = Player.Instance;
        if (!instance)
        {
            return;
        }
        bool flag = Challenge.CheckPlayerCategory(instance, boostTriggerRequirements.playerCategory);
        // A player without a FlamePowerup is treated as Level.None for the ignition comparison.
        bool flag2 = ((bool)Player.Instance.FlamePowerup ? Player.Instance.FlamePowerup.IgnitionLevel : FlamePowerup.Level.None) >= boostTriggerRequirements.minIgnitionLevel;
        bool flag3 = true;
        string[] attachmentCategories = boostTriggerRequirements.attachmentCategories;
        foreach (string category in attachmentCategories)
        {
            if (!Challenge.CheckAttachmentCategory(instance, category))
            {
                flag3 = false;
                break;
            }
        }
        // With the default gap of 3, a use counted at 10.0 seconds blocks counting until 13.0;
        // uses that are not counted do not move this window.
        if (flag && flag2 && flag3 && (m_lastTriggerTime == 0f || Time.time >= m_lastTriggerTime + boostTriggerRequirements.minTimeBetweenTriggers))
        {
            IncrementCount(1);
            m_lastTriggerTime = Time.time;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_lastTriggerTime = 0f;
        BoostTrigger.Boosted += OnUseBoostTrigger;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        BoostTrigger.Boosted -= OnUseBoostTrigger;
    }
}
