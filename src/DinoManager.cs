/*
 * Runs the dinosaur selection screen. Once the sprites from Resources "dino_full_image" are
 * loaded, Update shows dinosaur 1, and the back and next buttons cycle a 1-based dinoIndex that
 * wraps at both ends. selectToggleFunction keeps up to three distinct picks in pick order, mirrors
 * them in three thumbnail images, and enables the go button only at exactly three.
 * goButtonFunction records the difficulty and fills Globals.playerDinoList. It then either adds
 * the computer team and loads Play, or sends the team over the network and waits. Escape returns
 * to Title, first closing the network if connected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class DinoManager : MonoBehaviour
{
	public Image dinoImage;
	public Text dinoName;
	public Slider attackSlider;
	public Slider magicSlider;
	public Slider defenseSlider;
	public Toggle selectToggle;
	public Image[] selectedImages;
	public Button goButton;
	public Image multiWaitImage;
	public Toggle fourStoneToggle;
	public Toggle sixStoneToggle;
	public Toggle eightStoneToggle;
	Sprite[] dinoImages;
	int dinoIndex;
	List<int> selectedDinoList = new List<int> ();
	GameObject networkManager;
	// Use this for initialization
	void Start ()
	{
		// A fresh list each time the screen starts, so picks from an earlier visit do not carry
		// over.
		Globals.playerDinoList = new List<DinoInfo> ();		
		networkManager = GameObject.Find ("NetworkManager");
		dinoImages = Resources.LoadAll<Sprite> ("dino_full_image");
		dinoIndex = 0;
		selectedDinoList.Clear ();
		goButton.enabled = false;
		multiWaitImage.enabled = false;
		// The stone-count toggles can be changed only in single player.
		if (Globals.g_MultiModeFlag == false) {
			fourStoneToggle.enabled = true;
			eightStoneToggle.enabled = true;
			sixStoneToggle.enabled = true;
		} else {
			fourStoneToggle.enabled = false;
			eightStoneToggle.enabled = false;
			sixStoneToggle.enabled = false;
		}
	}

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(Globals.g_NetworkConnectedFlag == true)
			{
				networkManager.GetComponent<NetworkManagerHUD_Custom> ().closeNetwork ();
				GameObject.Destroy (networkManager);
			}
			SceneManager.LoadScene ("Title");
		}
		// The dinoIndex of 0 and the "NAME" label text make this run once, and only after every
		// sprite has loaded.
		if (dinoIndex == 0 && dinoName.text == "NAME" && dinoImages != null && dinoImages.Length == Globals.MAX_DINO_COUNT) {
			dinoIndex = 1;
			loadDinoInfo (dinoIndex);
		}
	}

	void loadDinoInfo (int dinoIndex)
	{
		// Index 1 maps to element 0 of both the sprite array and g_DinoSelectInfos.
		dinoImage.sprite = dinoImages [dinoIndex - 1];
		dinoName.text = Globals.g_DinoSelectInfos [dinoIndex - 1].dinoName;
		attackSlider.value = Globals.g_DinoSelectInfos [dinoIndex - 1].attackValue;
		magicSlider.value = Globals.g_DinoSelectInfos [dinoIndex - 1].magicValue;
		defenseSlider.value = Globals.g_DinoSelectInfos [dinoIndex - 1].defenseValue;
		if (selectedDinoList.Contains (dinoIndex)) {
			selectToggle.isOn = true;
		} else {
			selectToggle.isOn = false;
		}
	}
	
	public void backButtonFunction ()
	{
		// Stepping back from 1 wraps to MAX_DINO_COUNT.
		dinoIndex--;
		if (dinoIndex == 0) {
			dinoIndex = Globals.MAX_DINO_COUNT;
		}
		loadDinoInfo (dinoIndex);	
	}
	
	public void nextButtonFunction ()
	{
		dinoIndex++;
		if (dinoIndex > Globals.MAX_DINO_COUNT) {
			dinoIndex = 1;
		}
		loadDinoInfo (dinoIndex);	
	}

	public void selectToggleFunction ()
	{
		if (selectToggle.isOn == true) {
			// A repeat or a fourth pick is ignored.
			if (!selectedDinoList.Contains (dinoIndex) && selectedDinoList.Count < 3) {
				selectedDinoList.Add (dinoIndex);
				// The new count selects the slot, so the second pick fills selectedImages[1].
				switch (selectedDinoList.Count) {
				case 1:
					selectedImages [0].sprite = dinoImages [dinoIndex - 1];
					Color tmpColor = selectedImages [0].color;
					tmpColor.a = 1.0f;
					selectedImages [0].color = tmpColor;
					break;
				case 2:
					selectedImages [1].sprite = dinoImages [dinoIndex - 1];
					tmpColor = selectedImages [1].color;
					tmpColor.a = 1.0f;
					selectedImages [1].color = tmpColor;
					break;
				case 3:
					selectedImages [2].sprite = dinoImages [dinoIndex - 1];
					tmpColor = selectedImages [2].color;
					tmpColor.a = 1.0f;
					selectedImages [2].color = tmpColor;
					break;
				}
			}
		} else {
			// All three slots are cleared and refilled in list order, so the remaining picks close
			// the gap. For example, removing 5 from [2, 5, 8] shows 2 and 8, and the third slot
			// stays empty.
			if (selectedDinoList.Contains (dinoIndex)) {
				selectedDinoList.Remove (dinoIndex);
				Color tmpColor = selectedImages [0].color;
				tmpColor.a = 0.0f;
				selectedImages [0].color = tmpColor;
				tmpColor = selectedImages [1].color;
				tmpColor.a = 0.0f;
				selectedImages [1].color = tmpColor;
				tmpColor = selectedImages [2].color;
				tmpColor.a = 0.0f;
				selectedImages [2].color = tmpColor;
				selectedImages [0].sprite = null;
				selectedImages [1].sprite = null;
				selectedImages [2].sprite = null;
				int tmpNum = 0;
				foreach (int d in selectedDinoList) {
					selectedImages [tmpNum].sprite = dinoImages [d - 1];
					Color tmpColor1 = selectedImages [tmpNum].color;
					tmpColor1.a = 1.0f;
					selectedImages [tmpNum].color = tmpColor1;
					tmpNum++;
				}
			}
		}
		if (selectedDinoList.Count == 3) {
			goButton.enabled = true;
		} else {
			goButton.enabled = false;
		}
	}

	public void goButtonFunction ()
	{
		if (selectedDinoList.Count != 3) {
			return;
		}
		// The first checked toggle wins. If none is on, the previous difficulty stays.
		if(fourStoneToggle.isOn == true)
		{
			Globals.g_DiffcultyStoneCount = DiffcultyEnum.FOUR_STONE_MODE;
		} else if (sixStoneToggle.isOn == true) {
			Globals.g_DiffcultyStoneCount = DiffcultyEnum.SIX_STONE_MODE;
		}
		else if(eightStoneToggle.isOn == true)
		{
			Globals.g_DiffcultyStoneCount = DiffcultyEnum.EIGHT_STONE_MODE;
		}
		int tmpPos = 0;
		// The host or a single player takes positions 1 to 3, and a client takes 9 to 11. For
		// example, host picks [4, 1, 7] get positions 1, 2 and 3.
		if ((Globals.g_MultiModeFlag == true && Globals.g_ServerFlag == true) || Globals.g_MultiModeFlag == false) {   
			tmpPos = Globals.SERVER_SIDE_DINO_START_POS;
		} else {
			tmpPos = Globals.CLIENT_SIDE_DINO_START_POS;
		}
		foreach (int p in selectedDinoList) {
			DinoInfo dInfo = new DinoInfo ();
			dInfo.dinoIndex = p;
			dInfo.dinoPos = tmpPos++;
			dInfo.dinoHp = 100;
			dInfo.myDinoFlag = true;
			Globals.playerDinoList.Add (dInfo);
		}
		// In single player, the computer's fixed team is added after the player's team.
		if (Globals.g_MultiModeFlag == false && Globals.playerDinoList != null) {
			setDefaultComDinos ();
		}
		if (Globals.g_MultiModeFlag == true) {
			showMultiModeWaitAnimation ();
			goButton.interactable = false;
			networkManager.GetComponent<NetworkManagerHUD_Custom> ().SendPlayerInfoMsg (Globals.myPlayerName, getMyDinoList ());
			// The host moves first only if no opponent name has arrived yet, that is, when the
			// host confirmed before the opponent.
			if (Globals.g_ServerFlag == true) {
				if(Globals.opPlayerName.Length > 0)
				{
					Globals.g_ServerFirstTurnFlag = false;
				}else
				{
					Globals.g_ServerFirstTurnFlag = true;
				}
			}
		} else {
			SceneManager.LoadScene ("Play");
		}
	}
	
	/// <summary>
	/// Returns only the entries flagged as the player's own, leaving out the computer team.
	/// </summary>
	List<DinoInfo> getMyDinoList ()
	{
		List<DinoInfo> returnList = new List<DinoInfo> ();
		foreach (DinoInfo d in Globals.playerDinoList) {
			if (d.myDinoFlag == true) {
				returnList.Add (d);
			}
		}
		return returnList;
	}

	void showMultiModeWaitAnimation ()
	{
		multiWaitImage.enabled = true;
	}

	/// <summary>
	/// The computer always uses dinosaurs 2, 5 and 8 at positions 9, 10 and 11, matching the side a
	/// client would occupy.
	/// </summary>
	void setDefaultComDinos ()
	{
		DinoInfo dino1 = new DinoInfo ();
		dino1.dinoIndex = 2;
		dino1.dinoPos = 9;
		dino1.dinoHp = 100;
		dino1.myDinoFlag = false;
		Globals.playerDinoList.Add (dino1);
		DinoInfo dino2 = new DinoInfo ();
		dino2.dinoIndex = 5;
		dino2.dinoPos = 10;
		dino2.dinoHp = 100;
		dino2.myDinoFlag = false;
		Globals.playerDinoList.Add (dino2);
		DinoInfo dino3 = new DinoInfo ();
		dino3.dinoIndex = 8;
		dino3.dinoPos = 11;
		dino3.dinoHp = 100;
		dino3.myDinoFlag = false;
		Globals.playerDinoList.Add (dino3);
	}
}
