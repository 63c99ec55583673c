/*
 * Switches a set of objects on or off in response to named model events, in edit mode as well as
 * play mode. The last state requested, or startEnabled before any event, is kept in m_shouldEnable
 * and applied again each time this component is enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModelFixture : MonoBehaviour
{
	public string enableEventName = "coal_enable";
	public string disableEventName = "coal_disable";
	public GameObject[] objects;
	public bool startEnabled = false;

	private bool m_shouldEnable;

	private void OnModelEvent(ModelMesh.ModelEvent ev)
	{
		if(ev.name == enableEventName)
		{
			objects.ForEach(o => o.SetActive(true));

			// Remembered so OnEnable restores this state after the component is disabled and
			// enabled again.
			m_shouldEnable = true;
		}
		else if(ev.name == disableEventName)
		{
            objects.ForEach(o => o.SetActive(false));

            m_shouldEnable = false;
        }
    }

	void Awake()
	{
		m_shouldEnable = startEnabled;
	}

	void OnEnable()
    {
		// Applies startEnabled on the first enable, since Awake sets the flag before this runs.
		objects.ForEach(o => o.SetActive(m_shouldEnable));
	}
}
