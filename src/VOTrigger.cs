/*
 * Sends voEvent to any Actor that enters; players are skipped unless excludePlayer is false.
 */
using UnityEngine;

public class VOTrigger : MonoBehaviour 
{
	public VOEvent voEvent;
	public bool excludePlayer = true;

	void OnTriggerEnter2D(Collider2D collider)
	{
		Actor actor = collider.GetComponent<Actor>();

		if (actor)
		{
			if(excludePlayer == false || collider.GetComponent<Player>() == null)
			{
				actor.SendVOEvent(voEvent);
			}
		}
	}
}
