/*
 * Drives a step-by-step tutorial on a single shared static Step that only moves forward. A caller
 * checks ifShowYodo1Tutorial, calls ShowTutorialMessage to show a speech bubble and, if frozen,
 * the hand, trick or wind overlay for the current step and a pause. It later calls
 * RelaseAndHideTutorialMessage and NextStep to undo that and move on. NextStep reports finished
 * rotate, trick and wind steps to analytics. Pausing the app while an overlay is up does the same
 * advance and release, so the game is not left frozen behind an overlay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Yodo1TutorialManager : MonoBehaviour {

	/// <summary>
	/// Order matters: steps advance only by Step++, so each value must directly follow the one
	/// before it.
	/// </summary>
	public enum Yodo1TutorialStep
	{
		Yodo1TutorialStep_Jump = 0,
		Yodo1TutorialStep_Rotate,
		Yodo1TutorialStep_Rotating,
		Yodo1TutorialStep_RotateDone,
		Yodo1TutorialStep_Up_Down_Left_Right_Pre,
		Yodo1TutorialStep_Up_Down_Left_Right,
		Yodo1TutorialStep_EAGLE,
		Yodo1TutorialStep_EAGLE_ING,
		Yodo1TutorialStep_EAGLEDone,

		Yodo1TutorialStep_Finish,
	}
	public static Yodo1TutorialManager Instance;
	/// <summary>
	/// Static, so the current step is shared by every instance and is not reset by Awake.
	/// </summary>
	public static Yodo1TutorialStep Step;
	public static float Total_Rotate;
	// Use this for initialization
	void Start () {
	
	}

    void Awake()
    {
		Yodo1TutorialManager.Instance = this;
		Yodo1TutorialManager.Total_Rotate = 0;
    }
        
    /// <summary>
    /// True while any one of the three tutorial overlays is visible.
    /// </summary>
    public static bool isShow()
    {
		return GUIPiece.Get<GUIPiece_Yodo1TutorialHand> ().IsShown
			|| GUIPiece.Get<GUIPiece_Yodo1TutorialTrick> ().IsShown
			|| GUIPiece.Get<GUIPiece_Yodo1TutorialWind> ().IsShown;
    }

    void OnApplicationPause(bool pause)
    {
		if (pause && isShow ())
		{
			NextStep();
			RelaseAndHideTutorialMessage ();
		}
	}

    /// <summary>
    /// Allowed only during a running, single-player game on the named mission. While the booster
    /// panel is open it is also blocked unless the player object is named "Player_Eagle".
    /// </summary>
    public bool ifShowYodo1Tutorial()
    {
		if (GUIPiece.Get<GUIPiece_GameBooster>().IsShown && !Player.Instance.name.Equals("Player_Eagle"))
	    {
			return false;
		}

		if (!Mission.Instance.IsRunning
			|| Mission.Instance.IsMultiplayer
				|| Mission.Instance.name != "Mission_Main_PenguinPeaks")
        {
			return false;
	    }

		return true;
	}

	/// <summary>
	/// An empty message skips the bubble. A frozen call still hides the prop panel and pauses even
	/// on steps with no overlay, since only Rotating, Up_Down_Left_Right and EAGLE_ING pick one.
	/// </summary>
	public void ShowTutorialMessage(string message,float stayTime = 100f,bool frozen = true)
    {
		if (!message.Equals (string.Empty))
		{
			CommentMessage tutorialMessage = new CommentMessage();
			tutorialMessage.text = message;
			tutorialMessage.expression = CommentExpression.Talk_Wide;
			CommentManager.Instance.ShowMessage(tutorialMessage, stayTime, false);
		}

	    if (frozen)
		{
			switch (Step)
			{
				case Yodo1TutorialStep.Yodo1TutorialStep_Rotating:
					GUIPiece.Get<GUIPiece_Yodo1TutorialHand> ().Show (string.Empty);
				break;
				case Yodo1TutorialStep.Yodo1TutorialStep_Up_Down_Left_Right:
					GUIPiece.Get<GUIPiece_Yodo1TutorialTrick> ().Show (string.Empty);
				break;
				case Yodo1TutorialStep.Yodo1TutorialStep_EAGLE_ING:
					GUIPiece.Get<GUIPiece_Yodo1TutorialWind> ().Show (string.Empty);
				break;
				
				default:break;
			}
			GUIPiece.Get<GUIPiece_GameProp> ().Hide ();
			this.WaitAndFrozen();
		}
    }
    
    /// <summary>
    /// Reverses ShowTutorialMessage: unfreezes, hides the bubble and all overlays, and shows the
    /// prop panel again.
    /// </summary>
    public void RelaseAndHideTutorialMessage()
    {
        this.ReleaseScreen();
		CommentManager.Instance.Hide();
		this.HideYodo1Tutorial ();
		GUIPiece.Get<GUIPiece_GameProp> ().Show (string.Empty);
    }

	public void HideYodo1Tutorial()
    {
		GUIPiece.Get<GUIPiece_Yodo1TutorialTrick>().Hide();
		GUIPiece.Get<GUIPiece_Yodo1TutorialHand>().Hide();
		GUIPiece.Get<GUIPiece_Yodo1TutorialWind>().Hide();
    }
    
    /// <summary>
    /// From Rotating, Step moves to RotateDone at once, and the coroutine moves it to
    /// Up_Down_Left_Right_Pre about three seconds later.
    /// </summary>
    public void NextStep()
    {
        if(Step == Yodo1TutorialStep.Yodo1TutorialStep_Rotating)
        {
			Step++;
            StartCoroutine(WaitAndNextStep(3));
        }
        else
        {
            Step++;
        }

		//tutorial step analytics
		if (Step == Yodo1TutorialStep.Yodo1TutorialStep_RotateDone) {
			Yodo1SDKManager.EventWithSwitchScreenAndType ("VALDEDOR_TUTORIAL_COMPLETE_ROTATE", Yodo1SDKManager.EventKind.NONE, string.Empty);
			Yodo1SDKManager.EventWithJson ("VALDEDOR_TUTORIAL", "rotate");
			Dictionary<string,int> para = new Dictionary<string,int> ();
			para.Add ("rotate", 1);
			Yodo1DataAnalytics.TrackDplusEvent<int> ("VALDEDOR_TUTORIAL", para);
		} else if (Step == Yodo1TutorialStep.Yodo1TutorialStep_EAGLE) {
			Yodo1SDKManager.EventWithSwitchScreenAndType ("VALDEDOR_TUTORIAL_COMPLETE_TRICK", Yodo1SDKManager.EventKind.NONE, string.Empty);
			Yodo1SDKManager.EventWithJson ("VALDEDOR_TUTORIAL", "trick");
			Dictionary<string,int> para = new Dictionary<string,int> ();
			para.Add ("trick", 1);
			Yodo1DataAnalytics.TrackDplusEvent<int> ("VALDEDOR_TUTORIAL", para);
		} else if (Step == Yodo1TutorialStep.Yodo1TutorialStep_EAGLEDone) {
			Yodo1SDKManager.EventWithSwitchScreenAndType ("VALDEDOR_TUTORIAL_COMPLETE_WIND", Yodo1SDKManager.EventKind.NONE, string.Empty);
			Yodo1SDKManager.EventWithJson ("VALDEDOR_TUTORIAL", "wind");
			Dictionary<string,int> para = new Dictionary<string,int> ();
			para.Add ("wind", 1);
			Yodo1DataAnalytics.TrackDplusEvent<int> ("VALDEDOR_TUTORIAL", para);
		}
    }

	/// <summary>
	/// WaitForSeconds counts scaled game time, so a zero time scale stretches this wait.
	/// </summary>
	System.Collections.IEnumerator WaitAndNextStep(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
		Step++;
    }

    /// <summary>
    /// 0 and 1 under the same "pausescreen" key, so ReleaseScreen undoes exactly this freeze.
    /// </summary>
    private void WaitAndFrozen()
    {
		TimeScaleManager.SetTimeScale("pausescreen", 0);
    }

    private void ReleaseScreen()
    {
		TimeScaleManager.SetTimeScale("pausescreen", 1);
    }
}
