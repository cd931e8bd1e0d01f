/*
 * Destroys its own GameObject once FixedUpdate has run destroyTime times 60 times, counted from
 * Start.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
	int fixedUpdateTimer = 0;
	public int destroyTime = 5;
	// Use this for initialization
	void Start ()
	{
		fixedUpdateTimer = 0;
	}
	
	void FixedUpdate ()
	{
		fixedUpdateTimer++;
		if(fixedUpdateTimer == destroyTime * 60)
			GameObject.Destroy(gameObject);
	}
}
