/*
 * Counts successful mid-air tricks in a row and scales the feedback by that count. Each success
 * picks a consecutiveTricks entry by its place in the chain. It plays that entry's sound, spawns
 * its effect on the player, may ignite the player, and reports the trick's scaled score with the
 * entry's combo increase. The chain resets on landing, a failed trick, taking damage, mounting
 * while grounded, or OnReset.
 */
using UnityEngine;
using System;

public class Stunt_Trick : Stunt
{
    [Serializable]
    public class ConsecutiveTrickConfig
    {
        public Sound sound;
        public GameObject effect;
        public FlamePowerup.Level ignitionLevel;
        public int comboIncrease;
    };

    public ConsecutiveTrickConfig[] consecutiveTricks;
    /// <summary>
    /// Successful tricks since the last reset; this value minus one indexes consecutiveTricks.
    /// </summary>
    int m_consecutiveAirTricks = 0;

    // singleton
    public static Stunt_Trick Instance;

    // multiplier for tricks
    public ModifiableFloat scoreMultiplier = 1.0f;

    protected void OnLand(Player player)
    {
        m_consecutiveAirTricks = 0;
    }

    protected void OnMount(Player previousPlayer, Player mountedPlayer, Actor sourceActor, bool wasDamageDone)
    {
        // Instantly landing on a player that's already mounted shouldn't count as a mid-air trick.
        if (mountedPlayer.Actor.OnGroundRightNow)
        {
            m_consecutiveAirTricks = 0;
        }
    }

    protected void OnTakeDamage(Player previousPlayer, Player player)
    {
        m_consecutiveAirTricks = 0;
    }

    protected void OnPlayerTrickFinished(Player player, Player.Trick trick, bool success)
    {
        // Resetting the trick count if I fail a trick.
        if (success)
        {
            // Now, add up how many tricks this player has been pulling off, and treat that as a line of combo modifiers.
            m_consecutiveAirTricks++;

            // Show a cool effect
            int index = Mathf.Min(consecutiveTricks.Length - 1, m_consecutiveAirTricks - 1);
            // The chain count is clamped to the last entry. With 3 entries, the 1st trick uses
            // index 0 and the 5th and later tricks use index 2. consecutiveTricks must not be
            // empty.
            ConsecutiveTrickConfig consecutiveTrick = consecutiveTricks[index];
            SoundManager.Instance.PlaySound(consecutiveTrick.sound, SoundGroup.UI);

            if (consecutiveTrick.effect)
            {
                TransformUtils.Instantiate(consecutiveTrick.effect, Player.Instance.transform, false, true);
            }
            
            // Determine if we light up the player
            bool incrementCombo = false;
            // Ignition needs a level other than None that the player can reach. Only then does the
            // score call also bump the combo.
            if (consecutiveTrick.ignitionLevel != FlamePowerup.Level.None && Player.Instance.CanIgniteToLevel(consecutiveTrick.ignitionLevel))
            {
                Player.Instance.Ignite(consecutiveTrick.ignitionLevel);
                incrementCombo = true;
            }

            // Write it to the score manager.
            if (trick.score > 0.0f)
            {
                // Scaling happens before rounding, so 150 × 1.5 gives 225. Tricks with zero or
                // negative score still lengthen the chain and play effects but add no points.
                Manager.AddScore(Mathf.RoundToInt(trick.score * scoreMultiplier), trick.description, consecutiveTrick.comboIncrease, incrementCombo);
            }
        }
        else
        {
            m_consecutiveAirTricks = 0;
        }
    }

	protected override void OnEnable()
    {
		Player.Landed += OnLand;
        Player.Mounted += OnMount;
        Player.DamageTaken += OnTakeDamage;
        Player.TrickFinished += OnPlayerTrickFinished;
	}

    protected override void OnDisable()
    {
		Player.Landed -= OnLand;
        Player.Mounted -= OnMount;
        Player.DamageTaken -= OnTakeDamage;
        Player.TrickFinished -= OnPlayerTrickFinished;
	}

    void Awake()
    {
        // initialize instance pointer
        Instance = this;
    }

    public override void OnReset()
    {
        m_consecutiveAirTricks = 0;
    }
}
