/*
 * An easter egg hidden on the map: tapping it collects it (it disappears) and raises Collected,
 * which counts with the easter eggs collected in the world.
 */
using System;

public class GUIButton_MapEasterEgg : GUIButton
{
	public static Action Collected;

	private void OnEggClicked(GUIButton button)
	{
		gameObject.SetActive(false);
		if (Collected != null)
			Collected();
	}

	private void Start()
	{
		Clicked += OnEggClicked;
	}
}
