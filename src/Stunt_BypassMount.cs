/*
 * Scores a player passing a mount by matching the interaction trigger's category, not the
 * player's, against the descriptors. The first match is added through the manager with the default
 * combo increase of one.
 */
using UnityEngine;

public class Stunt_BypassMount : Stunt
{
    [System.Serializable]
    public class MountDescriptor
    {
        public string category = "yeti";
        public string description = "Yeti dodger!";
        public int score = 100;
    }
    
    public MountDescriptor[] mountDescriptors;

    private void OnPlayerBypassedMount(Player player, InteractionTrigger interaction)
    {
        for(int i = 0; i < mountDescriptors.Length; i++)
        {
            if(interaction.category == mountDescriptors[i].category)
            {
                MountDescriptor mount = mountDescriptors[i];
    
                // Later entries with the same category are never reached because of the break
                // below.
                Manager.AddScore(mount.score, mount.description);   
                
                break;
            }
        }
    }


    protected override void OnEnable()
    {
        Player.BypassedMount += OnPlayerBypassedMount;
    }
    
    protected override void OnDisable()
    {
        Player.BypassedMount -= OnPlayerBypassedMount;
    }
}
