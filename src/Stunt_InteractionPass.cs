/*
 * Scores passing an interaction trigger, such as the default snowman entry. It finds the first
 * descriptor whose category equals the trigger's category and adds its points with a combo
 * increase of one, without looking at the source player.
 */
using UnityEngine;

public class Stunt_InteractionPass : Stunt
{
    [System.Serializable]
    public class InteractionDescriptor
    {
        public string category = "snowman";
        public string description = "Hit and run!";
        public int score = 100;
    }
    
    public InteractionDescriptor[] interactionDescriptors;
    
    private void OnInteractionPassed(InteractionTrigger trigger, Player sourcePlayer)
    {
        for(int i = 0; i < interactionDescriptors.Length; i++)
        {
            if(trigger.category == interactionDescriptors[i].category)
            {
                InteractionDescriptor interaction = interactionDescriptors[i];
                
                Manager.AddScore(interaction.score, interaction.description);
                
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        // The handler is attached only while the stunt is enabled and removed on disable, so a
        // disabled instance never adds points.
        InteractionTrigger.Passed += OnInteractionPassed;
    }
    
    protected override void OnDisable()
    {
        InteractionTrigger.Passed -= OnInteractionPassed;    
    }
}
