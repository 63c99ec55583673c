/*
 * A UI label that follows an object in the world: a costume icon, a text and a power-up icon,
 * placed each frame over the followed object plus an offset. ShowLabel and HideLabel run its
 * transition; IsHidden is true once the hide has finished.
 */
using UnityEngine;

public class GUIWorldSpaceLabel : MonoBehaviour
{
	/// <summary> What the label follows. </summary>
	public class FollowTarget
	{
		public GameObject Target { get; set; }
		public Vector3 Offset { get; set; }
	}

	public UISprite costumeIconSprite;
	public UILabel textLabel;
	public UISprite iconSprite;
	public GUITransition transition;

	private FollowTarget m_follower = new FollowTarget();

	public FollowTarget Follower { get { return m_follower; } }

	public string CostumeIconName
	{
		get { return costumeIconSprite.spriteName; }
		set { costumeIconSprite.spriteName = value; }
	}

	public string Text
	{
		get { return textLabel.text; }
		set { textLabel.text = value; }
	}

	public string IconName
	{
		get { return iconSprite.spriteName; }
		set { iconSprite.spriteName = value; }
	}

	public bool IsHidden { get { return transition.IsHidden; } }

	public void ShowLabel()
	{
		UpdatePosition();
		transition.Show();
	}

	public void HideLabel()
	{
		transition.Hide();
	}

	private void UpdatePosition()
	{
		if (m_follower.Target)
		{
			transform.localPosition = GUIUtils.WorldToLocalPosition(m_follower.Target.transform.position + m_follower.Offset, transform.parent);
		}
	}

	private void LateUpdate()
	{
		UpdatePosition();
	}
}
