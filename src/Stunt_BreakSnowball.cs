/*
 * Awards points when a snowball player breaks on collision, using the first descriptor whose
 * category matches the player's category; a category with no match scores nothing.
 */
using UnityEngine;

public class Stunt_BreakSnowball : Stunt
{
    [System.Serializable]
    public class SnowballDescriptor
    {
        public string category = "snowball";
        public string description = "Strike!";
        public int score = 1000;
    }
    
    /// <summary>
    /// Order matters: when categories repeat, only the earlier entry is ever used.
    /// </summary>
    public SnowballDescriptor[] snowballDescriptors;
    
    private void OnBreakOnCollision(Player_Snowball player)
    {
        for(int i = 0; i < snowballDescriptors.Length; i++)
        {
            if(player.Category == snowballDescriptors[i].category)
            {
                SnowballDescriptor snow = snowballDescriptors[i];
                
                Manager.AddScore(snow.score, snow.description);  
                
                break;
            }
        }
    }
    
    protected override void OnEnable()
    {
        // The handler is attached only while the stunt is enabled, so a disabled instance adds no
        // score.
        Player_Snowball.BreakOnCollision += OnBreakOnCollision;
    }
    
    protected override void OnDisable()
    {
        Player_Snowball.BreakOnCollision -= OnBreakOnCollision;
    }
}
