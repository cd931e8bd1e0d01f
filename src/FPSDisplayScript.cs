/*
 * Counts frames in windows of about one second since the level loaded, and draws the last finished
 * count at the top left using textStyle.
 */
using UnityEngine;

public class FPSDisplayScript : MonoBehaviour
{
	private float timeA;
	public int fps;
	public int lastFPS;

	public GUIStyle textStyle;
	// Use this for initialization
	void Start ()
	{
		timeA = Time.timeSinceLevelLoad;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Time.timeSinceLevelLoad - timeA <= 1) {
			fps++;
		} else {
			// The +1 counts the frame that closes the window.
			lastFPS = fps + 1;
			timeA = Time.timeSinceLevelLoad;
			fps = 0;
		}
	}
	
	void OnGUI ()
	{
		GUI.Label (new Rect (20, 20, 100, 100), lastFPS.ToString(), textStyle);
	}
}
