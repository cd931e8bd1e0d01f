/*
 * The label that ManaCount puts up for points won; it shows "+point" until its Destroyer
 * removes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointLabelEffect : MonoBehaviour
{
	public void SetEffect (int point)
	{
		GetComponent<Text> ().text = "+" + point;
	}
}
