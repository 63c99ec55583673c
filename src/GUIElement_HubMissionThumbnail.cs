/*
 * Draws a hub mission thumbnail in one of three modes, chosen by which Setup method is called: a
 * main mission with stars, an online event with its best medal, or a multiplayer mission with its
 * category sprite. Each Setup sets the button sprite, the icon and the new badge, and it turns the
 * star, medal and category widgets on or off so that only its own widget shows. IsUnlocked and
 * IsSelected change only colours, the selection marker and the scale, and no Setup call touches
 * these, so they can be set in either order.
 */
using UnityEngine;

public class GUIElement_HubMissionThumbnail : GUIElement_Base
{

	[Header("Common")]
	public GUIButton button;
	public Color lockedButtonSpriteColour;
	public Color lockedIconSpriteColour;
	public UISprite iconSprite;
	public GameObject newObject;
	public GameObject selectedObject;
	public Vector3 selectedScale = new Vector3(1.1f, 1.1f, 1.1f);

	public PrefabReference starRef;

	public UISprite medalSprite;
	public Color unachievedMedalColour;

	public UISprite categorySprite;

	[Header("Main Mission")]
	public string mainMissionButtonSpriteName = "gui_button_mission_main";

	[Header("Event Mission")]
	public string eventMissionButtonSpriteName = "gui_button_mission_event";

	[Header("Multiplayer Mission")]
	public string multiplayerMissionButtonSpriteName = "gui_button_mission_multiplayer";

	private OnlineEvent m_onlineEvent;
	public OnlineEvent OnlineEvent { 
		get { return m_onlineEvent; } 
	}

	private Mission m_mission;
	public Mission Mission {
		get { return m_mission; }
	}

	public void SetupLocation(Mission mission) {
		m_mission = mission;
		button.sprite.spriteName = mainMissionButtonSpriteName;
		iconSprite.spriteName = m_mission.IconName;
		newObject.SetActive(m_mission.IsNew);

		int maxStars = m_mission.MaxStars;
		int stars = m_mission.CurrentStars;
		starRef.GetInstance<GUIElement_CommonStar>().Setup(stars, maxStars);
		starRef.gameObject.SetActive(true);

		medalSprite.gameObject.SetActive(false);
		categorySprite.gameObject.SetActive(false);
	}

	public void SetupEvent(OnlineEvent onlineEvent) {
		m_onlineEvent = onlineEvent;
		// SetupEvent keeps both the event and its mission, and the new badge shows only while the
		// event is open.
		m_mission = onlineEvent.Mission;

		button.sprite.spriteName = eventMissionButtonSpriteName;
		iconSprite.spriteName = m_mission.IconName;
		newObject.SetActive(m_onlineEvent.IsOpen && m_mission.IsNew);

		// With no achieved medal, the sprite keeps whatever spriteName it already had and is only
		// tinted with unachievedMedalColour.
		MissionMedal bestMedal = m_mission.GetBestAchievedMedal();
		if (bestMedal != null) {
			medalSprite.spriteName = bestMedal.iconName;
			medalSprite.color = Color.white;
		} else {
			medalSprite.color = unachievedMedalColour;
		}

		starRef.gameObject.SetActive(false);
		medalSprite.gameObject.SetActive(true);
		categorySprite.gameObject.SetActive(false);
	}

	public void SetupMultiplayer(Mission mission) {
		// m_onlineEvent is not cleared here or in SetupLocation, so OnlineEvent still returns
		// whatever an earlier SetupEvent stored.
		m_mission = mission;

		button.sprite.spriteName = multiplayerMissionButtonSpriteName;
		iconSprite.spriteName = m_mission.IconName;
		newObject.SetActive(m_mission.IsNew);

		starRef.gameObject.SetActive(false);
		medalSprite.gameObject.SetActive(false);
		categorySprite.gameObject.SetActive(true);
	}

	public int SortIndex { get; set; }

	private bool m_isUnlocked;
	public bool IsUnlocked {
		get { return m_isUnlocked; }
		set {
			m_isUnlocked = value;
			if (value) {
				button.sprite.color = Color.white;
				iconSprite.color = Color.white;
			} else {
				button.sprite.color = lockedButtonSpriteColour;
				iconSprite.color = lockedIconSpriteColour;
			}
		}
	}

	private bool m_isSelected;
	public bool IsSelected {
		get { return m_isSelected; }
		set {
			m_isSelected = value;
			button.IsSelected = value;
			selectedObject.SetActive(value);
			// A selected thumbnail grows to selectedScale, which is 1.1 on each axis by default.
			// Deselecting sets the scale back to exactly one, not to any scale set elsewhere.
			transform.localScale = value ? selectedScale : Vector3.one;
		}
	}

	/// <summary>
	/// This hides the badge and also clears IsNew on the Mission object itself, so later Setup
	/// calls with that mission keep the badge hidden.
	/// </summary>
	public void MarkViewed()
	{
		newObject.SetActive(false);
		m_mission.IsNew = false;
	}
}
