/*
 * Shows a rating prompt whose three buttons each write the player's choice into save-game
 * properties and then pop the screen. Separately, a static mission-start hook counts runs up to a
 * threshold, but only while the stored rated version is below currentVersion. RegionMissonStarted
 * must be called to attach that hook and to load the threshold from an online parameter.
 */
using System;
using UnityEngine;

public class GUIScreen_Rating : GUIScreen
{
    public GUIButton okayButton;
    public GUIButton notNowButton;
    public GUIButton noThanksButton;

    public static bool ShouldShow
    {
        get
        {
            return false;
        }
    }

    public override void OnOpening()
    {
        base.OnOpening();

        okayButton.Clicked += OnButtonClicked;
        notNowButton.Clicked += OnButtonClicked;
        noThanksButton.Clicked += OnButtonClicked;
    }

    public override void OnClosing()
    {
        base.OnClosing();

        // A new delegate wrapping the same instance method compares equal to the one added in
        // OnOpening, so this removes it and reopening does not stack handlers.
        okayButton.Clicked -= new System.Action<GUIButton>(OnButtonClicked);
        notNowButton.Clicked -= new System.Action<GUIButton>(OnButtonClicked);
        noThanksButton.Clicked -= new System.Action<GUIButton>(OnButtonClicked);
    }

    private void OnButtonClicked(GUIButton button)
    {
        if (button == okayButton)
        {
            // Only the okay choice calls Save; the other branches just set properties.
            SaveGameManager.SetProperty(LastRatedVersionKey, currentVersion);
            SaveGameManager.SetProperty(RunsUntilNextRating, 0);
            SaveGameManager.Save();
        }
        else if (button == notNowButton)
        {
            SaveGameManager.SetProperty(RunsUntilNextRating, 0);
        }
        else if (button == noThanksButton)
        {
            SaveGameManager.SetProperty(LastRatedVersionKey, currentVersion);
        }
        GUIScreenManager.PopScreen();
    }

    private const int MinRank = 5;
    private static int MinRunsSinceLastRating = 2;
    private const string RunsUntilNextRating = "runs_until_next_rating";
    private const string LastRatedVersionKey = "last_rated_version";

    public static int currentVersion = 1;

    private static void OnMissionStarted(Mission mission)
    {
        int runsUntilNextRating = SaveGameManager.GetProperty(RunsUntilNextRating);
        // With threshold 2, counter 0 and stored version 0 below currentVersion 1, successive
        // missions raise the counter to 1, then 2, after which it stops.
        if (runsUntilNextRating < MinRunsSinceLastRating && SaveGameManager.GetProperty(LastRatedVersionKey) < currentVersion)
        {
            SaveGameManager.SetProperty(RunsUntilNextRating, ++runsUntilNextRating);
        }
    }

    public static void RegionMissonStarted()
    {
        Mission.MissionStarted += OnMissionStarted;
        // TryParse writes 0 into the field when the parameter is missing or not an integer, so the
        // default of 2 is restored here.
        if (!int.TryParse(Yodo1SDKManager.GetUMOnlineParams("RATING_MinRunsSinceLastRating"), out MinRunsSinceLastRating))
            MinRunsSinceLastRating = 2;
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
