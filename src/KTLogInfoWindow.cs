/*
 * Keeps one static message log that any code can extend through Info, and draws it in a window
 * near the bottom of screens at least 1080 pixels tall.
 */
using UnityEngine;

public class KTLogInfoWindow : MonoBehaviour
{
  public Vector2 scrollPosition = Vector2.zero;
  public Rect winRect;
  public Rect textRect;
  static private float width;
  /// <summary>
  /// Integer math: at 1080 rows, 1080*5/6 is 900, so height is 180.
  /// </summary>
  static private float height;
  static private string s_info = @"The info display here!";

    // Use this for initialization
    void Start ()
    {
    width = Screen.width;
    height = Screen.height - Screen.height * 5/6;
    if (Screen.height >= 1080) {
      winRect = new Rect (0, (Screen.height *5/6-20), width, height);
      textRect = new Rect (0, 20, width, height - 20);
    } else {
      winRect = new Rect (0, 0, 0, 0);
      textRect = new Rect (0, 0, 0, 0);
    }
    }
	
	// Update is called once per frame
	void Update ()
    {
    }
  
  void OnGUI()
  {
    // Storing the returned rect keeps the window where the user drags it.
    winRect = GUI.Window (0, winRect, DoMyWindow, "Info");
  }

  void DoMyWindow(int windowID) {
    GUIStyle gs = new GUIStyle (GUI.skin.textArea);
    gs.fontSize = 28;
    float viewWidth = textRect.width - GUI.skin.verticalScrollbar.fixedWidth;
    Rect viewRect = new Rect (0, 0, viewWidth,
      Mathf.Max (textRect.height, gs.CalcHeight (new GUIContent (s_info), viewWidth)));
    scrollPosition = GUI.BeginScrollView(textRect, 
      scrollPosition, 
      viewRect );
    GUI.TextArea (viewRect, s_info, gs);
    GUI.EndScrollView();
  }

  static public void Info (string info) {
    // Each message starts a new line.
    s_info = s_info +"\n"+ info;
  }

}
