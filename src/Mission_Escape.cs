/*
 * Runs a single-player distance run in which score grows with distance travelled and with coins
 * collected, scaled by the current stunt combo, and a threat is spawned at a fixed offset from the
 * start. At mission start a short list of challenges is chosen from equipped items and from the
 * mission's own challenges, and instantiated copies are kept for the run. The game screen hands
 * those copies to the challenge list piece, and they are destroyed when the mission stops. Each
 * update adds score for the distance covered since the previous update. A particle effect plays at
 * the player whenever a challenge increments.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mission data to handle gameplay triggered by the game progressing along a distance.
/// </summary>
public class Mission_Escape : Mission_Singleplayer
{
    /// <summary>
    /// Instantiated once in OnInstantiated; that single copy is moved and re-emitted on every
    /// challenge increment.
    /// </summary>
    public ParticleEmitter challengeIncrementEffectPrefab = null;

    /// <summary>
    /// GenerateChallengeList returns as soon as its list reaches this size, so a run never has more
    /// active challenges than this.
    /// </summary>
    private const int MaxActiveChallenges = 3;

    [Header("Escape")]

    public float threatStartDistance = -200.0f;
    /// <summary>
    /// Chosen only on Easy difficulty; every other difficulty uses scorePerDistanceHard.
    /// </summary>
    public int scorePerDistance = 1;
    public int scorePerDistanceHard = 4;
    public int scorePerCollectable = 10;
    /// <summary>
    /// Seconds the increment effect keeps emitting after the most recent increment.
    /// </summary>
    public float challengeIncrementEffectDuration = 0.75f;

    /// <summary>
    /// Holds the instances returned by InstantiateChallenge, not the source challenges; filled at
    /// mission start, destroyed and emptied at mission stop.
    /// </summary>
    private List<Challenge> m_activeChallenges = new List<Challenge>();
    /// <summary>
    /// Zero or a negative value turns distance scoring off, because UpdateDistanceScore returns
    /// early.
    /// </summary>
    private float m_currentScorePerDistance = 0.0f;
    /// <summary>
    /// Reset to zero at start, so the first update scores the whole distance measured from zero.
    /// </summary>
    private float m_lastDistance = 0.0f;
    /// <summary>
    /// Ensures the challenge list piece receives the challenges only on the first game screen
    /// opening of a run; later openings, such as after a pause, only show it.
    /// </summary>
    private bool m_hasShownInitialChallenges = false;
    private ParticleEmitter m_incrementEffect = null;

    public override bool AllowSecondChanceItem
    {
        get
        {
            return true;
        }
    }

    public override bool AllowItemChallenges
    {
        get
        {
            return true;
        }
    }

    public override bool ShowDistanceSigns
    {
        get
        {
            return true;
        }
    }

    public override bool ShowBestDistanceSign
    {
        get
        {
            return true;
        }
    }

    public override bool AllowStuntPoints
    {
        get
        {
            return true;
        }
    }

    protected override void OnStartMission()
    {
        base.OnStartMission();

        if (GUIPiece.Get<GUIPiece_GameProp>() != null)
        {
            // Clear the prop text - this will be populated if needed.
            GUIPiece.Get<GUIPiece_GameProp>().Show(string.Empty);
        }

        // Fixes the per-distance rate for the whole run, for example 1 on Easy and 4 otherwise
        // with the defaults.
        m_currentScorePerDistance = Singleton<RankManager>.Instance.CurrentDifficulty == Difficulty.Easy ? scorePerDistance : scorePerDistanceHard;
        m_lastDistance = 0.0f;

        m_hasShownInitialChallenges = false;

        // Runs here so the active list is filled before OnGameScreenOpening passes it to the
        // challenge list piece.
        PopulateActiveChallenges();
    }

    protected override void OnStopMission(StopMissionResult result)
    {
        // Destroys the run's challenge instances before the base stop logic runs.
        ClearActiveChallenges();

        GUIPiece.Get<GUIPiece_GameChallengeList>().Hide();

        base.OnStopMission(result);
    }

    protected override void OnUpdateMission()
    {
        UpdateDistanceScore();
    }

    protected override void InvokeSpawnPlayer()
    {
        base.InvokeSpawnPlayer();

        // Relies on the base spawn having run first, since the threat position is derived from
        // StartPos.
        Location.Instance.SpawnThreat(StartPos.x + threatStartDistance);
    }

    protected override void OnGameScreenOpening(GUIScreen screen)
    {
        base.OnGameScreenOpening(screen);

        GUIPiece_GameChallengeList piece = GUIPiece.Get<GUIPiece_GameChallengeList>();

        if (!m_hasShownInitialChallenges)
        {
            m_hasShownInitialChallenges = true;

            // The second argument is true only when at least one run has already been played and
            // automatic challenge display is enabled.
            bool showTutorial = Mission.OverallRunCount > 0 && ChallengeManager.Instance.AutoShowChallenges;
            piece.SetChallenges(m_activeChallenges, showTutorial);
        }

        piece.ShowForGame();
    }

    protected override void OnGameScreenClosing(GUIScreen screen)
    {
    }

    protected override void OnPauseScreenOpening(GUIScreen screen)
    {
        base.OnPauseScreenOpening(screen);

        // The list piece is shown during pause only if the run has at least one active challenge.
        if (m_activeChallenges.Count > 0)
        {
            GUIPiece.Get<GUIPiece_GameChallengeList>().ShowForPause();
        }

        GUIPiece.Get<GUIPiece_GameNotification>().ShowForPause();
    }

    protected override void OnPauseScreenClosing(GUIScreen screen)
    {
        // Restore the prop text.
        GUIPiece.Get<GUIPiece_GameProp>().Show(string.Empty);
    }

    protected override void OnTrickShotScreenOpening(GUIScreen screen)
    {
        base.OnTrickShotScreenOpening(screen);

        // For automatic photos the HUD pieces stay visible; only a manual trick shot hides them.
        if (!GUIScreen.Get<GUIScreen_GamePhoto>().IsAutomaticPhoto)
        {
            GUIPiece.Get<GUIPiece_GameChallengeList>().SetHide();
            GUIPiece.Get<GUIPiece_GameNotification>().Hide();
            GUIPiece.Get<GUIPiece_GameBooster>().Hide();
        }
    }

    protected override void OnTrickShotScreenClosing(GUIScreen screen)
    {
        base.OnTrickShotScreenClosing(screen);

        // Only the booster piece is brought back here; the challenge list and notification pieces
        // are not reshown by this method.
        GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();
    }

    protected override void OnGameDeadScreenOpening(GUIScreen screen)
    {
        base.OnGameDeadScreenOpening(screen);

        GUIPiece.Get<GUIPiece_GameChallengeList>().Hide();
        GUIPiece.Get<GUIPiece_GameNotification>().Hide();
        GUIPiece.Get<GUIPiece_GameBooster>().Hide();
    }

    protected override void OnChallengeComplete(Challenge challenge)
    {
        base.OnChallengeComplete(challenge);

        // Reports the completed challenge to the analytics SDK, using its name in upper case as
        // the event name.
        Yodo1SDKManager.EventWithSwitchScreenAndType(challenge.name.ToUpper(), Yodo1SDKManager.EventKind.NONE, string.Empty);
    }

    protected override void OnChallengeIncrement(Challenge challenge)
    {
        base.OnChallengeIncrement(challenge);

        // With no player present the effect is not touched.
        if (Player.Instance)
        {
            m_incrementEffect.ClearParticles();
            m_incrementEffect.transform.position = Player.Instance.transform.position;
            m_incrementEffect.emit = true;

            // Cancelling before scheduling means rapid increments extend the effect instead of
            // queuing several stops; the last increment plus challengeIncrementEffectDuration
            // decides when emission ends.
            CancelInvoke("DisableChallengeIncrementEffect");
            Invoke("DisableChallengeIncrementEffect", challengeIncrementEffectDuration);
        }
    }

    protected override void OnIncrementCoinCount(int count)
    {
        base.OnIncrementCoinCount(count);

        if (scorePerCollectable > 0)
        {
            // A combo below 1 counts as 1: collecting 2 coins at 10 points each with combo 0 adds
            // 20, and with combo 3 adds 60.
            AddScore(count * scorePerCollectable * Mathf.Max(1, Singleton<StuntManager>.Instance.Combo), false);
        }
    }

    private void DisableChallengeIncrementEffect()
    {
        m_incrementEffect.emit = false;
    }

    /// <summary>
    /// Matches by name rather than by reference, so an instantiated copy in the active list still
    /// matches its source challenge.
    /// </summary>
    private bool IsChallengeActive(Challenge challenge)
    {
        foreach (Challenge activeChallenge in m_activeChallenges)
        {
            if (activeChallenge.name == challenge.name)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fills up to MaxActiveChallenges in priority order: the first eligible challenge of each
    /// equipped item, then one mission challenge for the current mirror mode, then the remaining
    /// eligible item challenges, then the remaining mission challenges, then mission challenges
    /// that lack basic requirements. Example: items with [A1, A2] and [B1] and mission challenges
    /// [M1, M2] give A1, B1, M1. A single item with [A1, A2] gives A1, M1, A2.
    /// </summary>
    public override List<Challenge> GenerateChallengeList()
    {
        List<Challenge> challengeList = new List<Challenge>();

        // Read once so every pass compares against the same mirror mode value.
        bool mirrorMode = MirrorMode;

        // Gather the first available challenge from each equipped upgrade.

        foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
        {
            if (itemSet.EquippedItem)
            {
                foreach (Challenge challenge in itemSet.EquippedItem.challenges)
                {
                    if (!challenge.IsComplete && challenge.HasBasicRequirements && challenge.CheckUnlockChallenge())
                    {
                        challengeList.Add(challenge);

                        if (challengeList.Count >= MaxActiveChallenges)
                        {
                            return challengeList;
                        }

                        // Stops after the first eligible challenge of this item, so in this pass
                        // each item contributes at most one challenge.
                        break;
                    }
                }
            }
        }

        // Gather the first available mission challenge.

        foreach (Challenge challenge in challenges)
        {
            if (challenge.mirrorMode == mirrorMode && !challenge.IsComplete && challenge.HasBasicRequirements && challenge.CheckUnlockChallenge())
            {
                challengeList.Add(challenge);

                if (challengeList.Count >= MaxActiveChallenges)
                {
                    return challengeList;
                }

                // Only one mission challenge is taken in this pass; the rest wait for the fourth
                // pass.
                break;
            }
        }

        // Add remaining challenges from equipped upgrades.

        foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
        {
            if (itemSet.EquippedItem)
            {
                foreach (Challenge challenge in itemSet.EquippedItem.challenges)
                {
                    // The Contains check skips challenges already taken in the first pass.
                    if (!challengeList.Contains(challenge) && !challenge.IsComplete && challenge.HasBasicRequirements && challenge.CheckUnlockChallenge())
                    {
                        challengeList.Add(challenge);

                        if (challengeList.Count >= MaxActiveChallenges)
                        {
                            return challengeList;
                        }
                    }
                }
            }
        }

        // Then add remaining mission challenges.

        foreach (Challenge challenge in challenges)
        {
            if (!challengeList.Contains(challenge) && challenge.mirrorMode == mirrorMode && !challenge.IsComplete && challenge.HasBasicRequirements && challenge.CheckUnlockChallenge())
            {
                challengeList.Add(challenge);

                if (challengeList.Count >= MaxActiveChallenges)
                {
                    return challengeList;
                }
            }
        }

        // Lastly, add challenges without basic requirements.

        foreach (Challenge challenge in challenges)
        {
            // This pass takes only challenges that fail HasBasicRequirements, and it does not test
            // mirror mode.
            if (!challengeList.Contains(challenge) && !challenge.IsComplete && !challenge.HasBasicRequirements && challenge.CheckUnlockChallenge())
            {
                challengeList.Add(challenge);

                if (challengeList.Count >= MaxActiveChallenges)
                {
                    return challengeList;
                }
            }
        }

        // Can hold fewer than MaxActiveChallenges, or none at all, when not enough challenges are
        // eligible.
        return challengeList;
    }

    private void CreateActiveChallenges(List<Challenge> challengeList)
    {
        foreach (Challenge challenge in challengeList)
        {
            // The active list stores the instance returned here, not the entry from challengeList.
            Challenge activeChallenge = InstantiateChallenge(challenge, true);

            m_activeChallenges.Add(activeChallenge);
        }
    }

    private void ClearActiveChallenges()
    {
        foreach (Challenge activeChallenge in m_activeChallenges)
        {
            DestroyChallenge(activeChallenge);
        }

        m_activeChallenges.Clear();
    }

    private void PopulateActiveChallenges()
    {
        List<Challenge> challengeList = GenerateChallengeList();

        CreateActiveChallenges(challengeList);
    }

    /// <summary>
    /// Returns the union of the equipped items' challenge flags without duplicates, or an empty
    /// list when there is no GameManager instance.
    /// </summary>
    private List<string> CalculateChallengeFlags()
    {
        List<string> flags = new List<string>();

        if (!GameManager.Instance)
        {
            return flags;
        }

        foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
        {
            if (itemSet.EquippedItem)
            {
                ListUtils.AddRangeUnique(flags, itemSet.EquippedItem.challengeFlags);
            }
        }

        return flags;
    }

    /// <summary>
    /// Walks the chunk-set graph depth first and unions the spawn-setting flags of every chunk it
    /// reaches. checkedCurveSets records visited sets, so a cycle or a shared successor is visited
    /// only once and the recursion ends.
    /// </summary>
    private List<string> CalculateChallengeFlags(TerrainChunkSet curveSet, ref List<TerrainChunkSet> checkedCurveSets)
    {
        List<string> flags = new List<string>();

        foreach (TerrainChunk segment in curveSet.chunks)
        {
            ListUtils.AddRangeUnique(flags, segment.spawnSettings.challengeFlags);
        }

        checkedCurveSets.Add(curveSet);

        foreach (TerrainChunkSet nextCurveSet in curveSet.nextChunkSets)
        {
            if (!checkedCurveSets.Contains(nextCurveSet))
            {
                ListUtils.AddRangeUnique(flags, CalculateChallengeFlags(nextCurveSet, ref checkedCurveSets));
            }
        }

        return flags;
    }

    private void UpdateDistanceScore()
    {
        // Skips scoring entirely when the rate chosen at start is not positive.
        if (m_currentScorePerDistance <= 0.0f)
        {
            return;
        }

        float currentDistance = CurrentDistance;
        // Moving from distance 10 to 12.5 at a rate of 4 with combo 3 adds 2.5 × 4 × 3 = 30 score.
        // A combo below 1 counts as 1. A distance that shrinks gives a negative difference.
        float distanceDifference = currentDistance - m_lastDistance;
        m_lastDistance = currentDistance;

        AddScoreFloat(distanceDifference * m_currentScorePerDistance * Mathf.Max(1, Singleton<StuntManager>.Instance.Combo));
    }

    public override void OnInstantiated()
    {
        base.OnInstantiated();

        // The effect is parented to the mission object and starts with emission off;
        // OnChallengeIncrement depends on it existing.
        m_incrementEffect = Object.Instantiate(challengeIncrementEffectPrefab) as ParticleEmitter;
        m_incrementEffect.transform.parent = transform;
        m_incrementEffect.emit = false;
    }
}
