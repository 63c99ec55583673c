using UnityEngine;

public class MissionTryCountLabel : MonoBehaviour
{
    public UILabel countLabel;
    // Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void UpdateLabel()
    {
        countLabel.text = string.Format("游戏剩余{0}次",SaveGameManager.GetTryMapCount(Singleton<MissionManager>.Instance.CurrentMainMission.name));
    }

    public void HideLabel()
    {
        countLabel.text= string.Empty;
    }
}
