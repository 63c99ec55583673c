/// <summary>
/// Holds a score to aim for along with its source, display name, player id, icon, reward stars and
/// reward. A new instance starts with Source set to Medal and IsBeaten false, and every other
/// property keeps its type default of 0 or null.
/// </summary>
public class TargetScore
{
    public TargetScore()
    {
        Source = TargetScoreSource.Medal;
        IsBeaten = false;
    }
    
    public TargetScoreSource Source
    {
        get;
        set;
    }
    
    public int Score
    {
        get;
        set;
    }
    
    public string DisplayName
    {
        get;
        set;
    }
    
    public string PlayerId
    {
        get;
        set;
    }
    
    public string IconName
    {
        get;
        set;
    }
    
    public bool IsBeaten
    {
        get;
        set;
    }
    
    public int RewardStars
    {
        get;
        set;
    }
    
    public Reward Reward
    {
        get;
        set;
    }
}
