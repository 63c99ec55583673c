using UnityEngine;

// Summary: Screen behaviour for the game net podium GUI.
public class GUIScreen_GameNetPodium : GUIScreen {

	//
	// Member variables
	//

	public int			backgroundPadding = 90;

	public UIWidget		background;
	public GUIElementList	playerPlacementList;
	public GUIButton	homeButton;

	// Delegates
	public System.Action	FinishedShowingPodium;
	
	//
	// Member functions
	//

	public override void OnOpening() {
		base.OnOpening();

		// Clearing first stops entries from an earlier opening from staying in the list.
		playerPlacementList.ClearElements();

		// Iterate all players on the client blackboard
		foreach(BlackboardPlayer player in NetClient.Instance.ClientBlackboard.Players) {

			// Connected only player
			if(player.connectionState == BlackboardPlayer.ConnectionState.Connected){
				GUIElement_GameNetPodiumPlacement element = playerPlacementList.AddElement<GUIElement_GameNetPodiumPlacement>();
				element.Setup(player);
			}

		}

		// Sort elements by placement
		playerPlacementList.SortElements((GUIElement_GameNetPodiumPlacement a, GUIElement_GameNetPodiumPlacement b) => {
			// Ascending order by Placement puts the smallest placement value first.
			return a.Placement.CompareTo(b.Placement);
		});

		// Positions are updated only after sorting, so the layout follows placement order.
		playerPlacementList.UpdateElementPositions();

		// Background should extend depending on the number of players
		background.height = backgroundPadding + Mathf.RoundToInt(playerPlacementList.ElementCount * playerPlacementList.spacing);

		homeButton.Clicked += OnHomeClick;
	}

	public override void OnClosing() {
		base.OnClosing();
		homeButton.Clicked -= OnHomeClick;
	}

	//
	// Signal handlers
	//

	private void OnHomeClick(GUIButton button) {
		// This is invoked with no null check, so a listener must be assigned before the home
		// button is pressed.
		FinishedShowingPodium();
	}
}
