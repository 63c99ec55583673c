/*
 * Shows a music track: setting MusicTrack stores it and copies its displayName into the title
 * label.
 */
using UnityEngine;

public class GUIElement_HubMissionMusicTrack : GUIElement_Base
{
	public GUIButton button;
	public UILabel title;
	private MusicTrack m_musicTrack;
	public MusicTrack MusicTrack {
		get { return m_musicTrack; }
		set {
			m_musicTrack = value;
			title.text = m_musicTrack.displayName;
		}
	}
}
