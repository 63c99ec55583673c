/*
 * An effect trigger that wakes a sleeping owl: on triggering, it plays the wake clip at
 * wakeAnimSpeed and turns on look-at. OnEnable returns it to the sleep clip, and while it is
 * untriggered, Update holds its head straight.
 */
using UnityEngine;

public class OwlTrigger : EffectTrigger 
{
	public Animation anim;
	public AnimationClip sleepAnimClip;
	public AnimationClip wakeAnimClip;
	public float wakeAnimSpeed = 2.0f;
	public ModelLookNode modelLookNode;
	public Transform headNode;
    
	protected override void OnTriggered() 
	{
		base.OnTriggered();
		
		anim.Play (wakeAnimClip.name);
		anim[wakeAnimClip.name].speed = this.wakeAnimSpeed;
		modelLookNode.IsLookAtEnabled = true;
	}
	
	protected override void OnEnable() 
	{
		base.OnEnable();

		anim.Play (sleepAnimClip.name);
		modelLookNode.IsLookAtEnabled = false;
	}

	//Make sure if the Owl is sleeping that its head is straight
	void Update()
	{
		// Runs every frame while untriggered, so any rotation applied to the head is undone each
		// frame until the owl wakes.
		if(!IsTriggered)
		{
			headNode.localRotation = Quaternion.identity;
			modelLookNode.IsLookAtEnabled = false;
		}
	}
}
