using UnityEngine;

public class Buttons : MonoBehaviour {
  public GUISkin gs;

  // Use this for initialization
  void Start () {
  
  }
  
  // Update is called once per frame
  void Update () {
  
  }

  /// <summary>
  /// Immediate-mode buttons are redrawn every frame, and clicks are checked here; the three shown
  /// do nothing when pressed.
  /// </summary>
  void OnGUI() {
    GUI.skin = gs;
    if (GUI.Button (new Rect (10, 100, 128, 64), ".....", "ButtonDone")) {

    }
    if (GUI.Button (new Rect (10, 170, 128, 64), ".....", "ButtonTurn")) {

    }
    if (GUI.Button (new Rect (10, 240, 128, 64), ".....", "ButtonTreasures")) {

    }
  }
}
