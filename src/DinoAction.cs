/*
 * Drives one dinosaur piece through a move, attack or magic action on the board. move, attack and
 * magic store a target from Globals.positionArray and the from and to indices, then set the shared
 * Globals.g_PlayState. FixedUpdate then advances the piece each tick in the way that state
 * selects. When the action is done, it plays idle, turns the piece to face its side and reports
 * the two indices to the GameManager's matching finish method. A destPos of Vector3.zero means no
 * action is in progress.
 */
using UnityEngine;

public partial class DinoAction : MonoBehaviour
{
	int prevPosIndex;
	int destPosIndex;
	int attackMagicTimer;
	Vector3 destPos = new Vector3 ();
	bool myDinoFlag;
	DinoInfo thisDinoInfo;
	
	// Use this for initialization
	void Start ()
	{
		destPos = Vector3.zero;
	}
	
	void FixedUpdate ()
	{
		if (destPos != Vector3.zero) {
			if (Globals.g_PlayState == PlayStateEnum.ATTACK_STATE) {
				// The attacker runs in only until it is within 15 units, so it stops short of the
				// target square. From then on it counts ticks while playing the attack clip, and
				// reports once the count passes MAX_ATTACK_TIME_COUNT.
				if (Vector3.Distance (transform.position, destPos) > Globals.c_DinoAttackDistance) {
					transform.position = Vector3.MoveTowards (transform.position, destPos, Globals.c_DinoRunSpeed * Time.deltaTime);
				} else {
					attackMagicTimer++;
					doDinoAction ("attack");
					if (attackMagicTimer > Globals.MAX_ATTACK_TIME_COUNT) {
						doDinoAction ("idle");
						lookOpponentSide ();
						GameObject.Find ("GameManager").GetComponent<GameManager> ().finishDinoAttack (prevPosIndex, destPosIndex);
						destPos = Vector3.zero;
					}
				}
			} else if (Globals.g_PlayState == PlayStateEnum.MOVE_STATE) {
				// Walks at 15 units per second. MoveTowards never overshoots, so the exact
				// equality below is eventually reached.
				transform.position = Vector3.MoveTowards (transform.position, destPos, Globals.c_DinoMoveSpeed * Time.deltaTime);
				if (transform.position == destPos) {
					doDinoAction ("idle");
					lookOpponentSide ();
					GameObject.Find ("GameManager").GetComponent<GameManager> ().finishDinoMove (prevPosIndex, destPosIndex);
					destPos = Vector3.zero;
				}
			} else if (Globals.g_PlayState == PlayStateEnum.MAGIC_STATE) {
				// Magic never moves the piece; it only waits out the same tick count as an attack.
				attackMagicTimer++;
				if (attackMagicTimer > Globals.MAX_ATTACK_TIME_COUNT) {
					doDinoAction ("idle");
					GameObject.Find ("GameManager").GetComponent<GameManager> ().finishDinoMagic (prevPosIndex, destPosIndex);
					destPos = Vector3.zero;
				}
			}
		}
	}

	/// <summary>
	/// Faces toward x = -1000 or x = +1000. In multiplayer, the host's own pieces and the client's
	/// opponent pieces turn to -x, so each player's team faces the same way on both machines. In
	/// single player, only the player's pieces face -x.
	/// </summary>
	public void lookOpponentSide ()
	{
		if (Globals.g_MultiModeFlag == true) {
			if ((Globals.g_ServerFlag == true && myDinoFlag == true) || (Globals.g_ServerFlag == false && myDinoFlag == false)) {
				transform.LookAt (new Vector3 (-1000, 30, 0));
			} else {
				transform.LookAt (new Vector3 (1000, 30, 0));
			}
		} else {
			if (myDinoFlag == true) {
				transform.LookAt (new Vector3 (-1000, 30, 0));
			} else {
				transform.LookAt (new Vector3 (1000, 30, 0));
			}
		}
	}
	
	/// <summary>
	/// Copies only the index, attack and magic values into thisDinoInfo, along with whether the
	/// piece belongs to the player.
	/// </summary>
	public void setDinoInfo (bool myFlag, DinoInfo dinoInfo)
	{
		myDinoFlag = myFlag;
		thisDinoInfo.dinoIndex = dinoInfo.dinoIndex;
		thisDinoInfo.attackValue = dinoInfo.attackValue;
		thisDinoInfo.magicValue = dinoInfo.magicValue;
	}

	public bool getMyDinoFlag ()
	{
		return myDinoFlag;
	}
	
	public void move (int moveFromPosIndex, int moveToPosIndex)
	{
		// Position indices are 1-based, so index 1 reads positionArray[0].
		destPos = Globals.positionArray [moveToPosIndex - 1];
		transform.LookAt (destPos);
		prevPosIndex = moveFromPosIndex;
		destPosIndex = moveToPosIndex;
		Globals.g_PlayState = PlayStateEnum.MOVE_STATE;
		doDinoAction ("walk");
	}
	
	public void attack (int moveFromPosIndex, int moveToPosIndex)
	{
		destPos = Globals.positionArray [moveToPosIndex - 1];	
		transform.LookAt (destPos);
		prevPosIndex = moveFromPosIndex;
		destPosIndex = moveToPosIndex;
		attackMagicTimer = 0;
		Globals.g_PlayState = PlayStateEnum.ATTACK_STATE;
		doDinoAction ("run");
	}
	
	/// <summary>
	/// Unlike move and attack, this neither turns the piece nor starts an animation. The piece
	/// stays in place.
	/// </summary>
	public void magic (int moveFromPosIndex, int moveToPosIndex)
	{
		destPos = Globals.positionArray [moveToPosIndex - 1];
		prevPosIndex = moveFromPosIndex;
		destPosIndex = moveToPosIndex;
		attackMagicTimer = 0;
		Globals.g_PlayState = PlayStateEnum.MAGIC_STATE;
	}
	
	/// <summary>
	/// Plays a clip, looking for the Animation on a child when the object itself has none. Generic
	/// names are first mapped to the clip each model has. For example, "attack" becomes "bite" for
	/// dinosaur 2 and "swing2" for dinosaur 9, and dinosaur 7 uses "walk" for "run".
	/// </summary>
	void doDinoAction (string action)
	{
		Animation a = GetComponent<Animation> ();
		if (a == null) {
			a = GetComponentInChildren<Animation> ();
		}
		if (thisDinoInfo.dinoIndex == 9 && action == "attack") {
			action = "swing2";
		}
		if (thisDinoInfo.dinoIndex == 7 && action == "run") {
			action = "walk";
		}
		if (thisDinoInfo.dinoIndex == 7 && action == "attack") {
			action = "bite_or_attack";
		}
		if (thisDinoInfo.dinoIndex == 2 && action == "attack") {
			action = "bite";
		}
		if (thisDinoInfo.dinoIndex == 6 && action == "attack") {
			action = "eat";
		}		
		if (thisDinoInfo.dinoIndex == 5 && action == "attack") {
			action = "bite";
		}
		if (thisDinoInfo.dinoIndex == 3 && action == "attack") {
			action = "swing";
		}
		if (thisDinoInfo.dinoIndex == 1 && action == "attack") {
			action = "bite";
		}		
		if (thisDinoInfo.dinoIndex == 4 && action == "attack") {
			action = "bite";
		}
		a.Play (action);
	}
}
