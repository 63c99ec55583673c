/*
 * Tracks a running combo for stunt scoring and passes each scored stunt to PointsAdded listeners.
 * Awake clones the stunt prefabs under this object and gives each one a back reference, so stunts
 * report their points through AddScore. Damage events and location unloads break or reset the
 * combo. The combo ceiling comes from a temporary override if one is set; otherwise it is the
 * saved max combo, capped by uncappedMaxCombo and scaled by a difficulty multiplier that Reset
 * refreshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class StuntManager : Singleton<StuntManager>
{
    public delegate void OnComboBrokenDelegate();
    public delegate void OnPointsAddedDelegate(int points, int combo, string description, bool ignited);
    
    public Stunt[] stunts;
    
    private List<Stunt> m_stuntInstances;
    
    // Combo information
    private int m_combo;
    /// <summary>
    /// Stays 0 until Reset or a DifficultyChanged event sets it, so MaxCombo reads 0 before Start
    /// unless a temporary max is set.
    /// </summary>
    private int m_comboMultiplier;

    public OnComboBrokenDelegate ComboBroken;
    public OnPointsAddedDelegate PointsAdded;

    public int minCombo = 2;
    public int uncappedMaxCombo = 12;
    private int m_temporaryMaxCombo = 0;
    public int hardComboMultiplier = 4;

    public int MinCombo { get { return minCombo; }}
    /// <summary>
    /// Example: saved max 5, uncapped 12 and Hard multiplier 4 give min(12, 5) * 4 = 20; a nonzero
    /// temporary max replaces all of this.
    /// </summary>
    public int MaxCombo { get { return (m_temporaryMaxCombo != 0) ? m_temporaryMaxCombo : (Mathf.Min(uncappedMaxCombo, SaveGameManager.GetProperty(MaxComboKey)) * m_comboMultiplier); }}
    /// <summary>
    /// Fraction of the full uncapped range: with MinCombo 2, uncapped 12 and multiplier 1, a combo
    /// of 7 fills 5 / 10 = 0.5.
    /// </summary>
    public float ComboFillRatio { get { return (float)(m_combo - MinCombo) / (float)(uncappedMaxCombo * m_comboMultiplier - MinCombo); }}
    // Used for rendering combo meter, im a lazy ass
    public float MaxComboFillRatio { get { return (float)(MaxCombo - MinCombo) / (float)(uncappedMaxCombo * m_comboMultiplier - MinCombo); }}

    public int Combo 
    { 
        get { return m_combo; } 
        set { m_combo = value; } 
    }

    private const string MaxComboKey = "max_combo";

    /// <summary>
    /// Only ever raises the saved value, never lowers it.
    /// </summary>
    public void IncreaseMaxCombo(int newMaxCombo)
    {
        if(newMaxCombo > SaveGameManager.GetProperty(MaxComboKey))
        {
            SaveGameManager.SetProperty(MaxComboKey, newMaxCombo);
        }
    }

    public void AddScore(int points, string description, int comboIncrease = 1, bool ignited = false)
    {
		// Don't allow any of this outside of a mission
		if(!Mission.Instance) return;

        // Combo
        if(comboIncrease > 0 && m_combo < MaxCombo)
        {
            // The clamp makes the first stunt jump straight to MinCombo: from 0 with an increase
            // of 1 the combo becomes 2.
            m_combo = Mathf.Clamp(m_combo + comboIncrease, MinCombo, MaxCombo);
        }

        // Listeners are told even when the combo did not change, and they get the raw points with
        // the current combo.
        if(PointsAdded != null)
        {
            PointsAdded(points, Combo, description, ignited);   
        }
    }

    public void BreakCombo()
    {
        // ComboBroken fires only when there was a combo to lose.
        if(m_combo > 0)
        {
            m_combo = 0;
    
            if(ComboBroken != null)
            {
                ComboBroken();   
            }
        }
    }

    public void SetTemporaryMaxCombo(int maxCombo)
    {
        // Zero means no override, because MaxCombo treats 0 as unset.
        m_temporaryMaxCombo = maxCombo;
    }

    public void ClearTemporaryMaxCombo()
    {
        m_temporaryMaxCombo = 0;
    }

    public void Reset()
    {
        m_combo = 0;
        
        // Reset first runs from Start, after Awake has built m_stuntInstances.
        UpdateComboMultiplier(RankManager.Instance.CurrentDifficulty);
        
        foreach(Stunt stunt in m_stuntInstances)
            stunt.OnReset();
    }
    
    private void UpdateComboMultiplier(Difficulty difficulty)
    {
        switch(difficulty)
        {
            case Difficulty.Hard:
                m_comboMultiplier = hardComboMultiplier;
                break;
            default:
                m_comboMultiplier = 1;
                break;
        }
    }

    private void OnTakeDamage(Player previousPlayer, Player player)
    {
        // If the player doesn't match the type or model of the one who took damage, then break the combo
        if(player.AlwaysBreakCombo || previousPlayer.Category != player.Category && previousPlayer.ModelCategory != player.ModelCategory)
            BreakCombo();
    }
    
    private void OnLocationLoaded()
    {
    }

    private void OnLocationUnloaded()
    {
        Instance.Reset();   
    }

    // Use this for initialization
    override protected void Awake () 
    {
        base.Awake(); // Singleton

        Location.Loaded += OnLocationLoaded;
        Location.Unloaded += OnLocationUnloaded;
    
        // Instantiate each stunt, passing itself as the manager and assigning it as a child
        m_stuntInstances = new List<Stunt>(stunts.Length);
        
        foreach(Stunt s in stunts)
        {
            Stunt instance = GameObject.Instantiate(s) as Stunt;
            instance.transform.parent = transform;
            instance.Manager = this;
            m_stuntInstances.Add(instance);
        }
        
        RankManager.DifficultyChanged += UpdateComboMultiplier;
        
        // Seeds the saved max with at least MinCombo so the default ceiling is not below the combo
        // floor.
        IncreaseMaxCombo(MinCombo);
    }

    void Start () 
    {
        Reset();
    }

    void OnEnable()
    {
        Player.DamageTaken += OnTakeDamage;
        
        // Clears the combo without raising ComboBroken.
        m_combo = 0;
    }
    
    void OnDisable()
    {
        Player.DamageTaken -= OnTakeDamage;
    }
}
