/*
 * On the attack, move and magic cursor prefabs: a touch on a cursor hands its own name
 * ("Move_from_to_to" and the like) to GameManager.cursorTouchedFunction.
 */
using UnityEngine;

public class GroundCursor : MonoBehaviour
{
	void OnMouseDown ()
	{
		GameObject.Find ("GameManager").GetComponent<GameManager> ().cursorTouchedFunction (gameObject.name);
	}
}
