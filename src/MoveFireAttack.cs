/*
 * The fire effect of magic: starts at startPos and flies to endPos at the run speed, until its
 * Destroyer removes it.
 */
using UnityEngine;

public class MoveFireAttack : MonoBehaviour
{
	public Vector3 startPos;
	public Vector3 endPos;

	void Start ()
	{
		transform.position = startPos;
	}

	void FixedUpdate ()
	{
		transform.position = Vector3.MoveTowards (transform.position, endPos, Globals.c_DinoRunSpeed * Time.deltaTime);
	}
}
