/*
 * The Title scene: loads the saved name and record into Globals, clears the last opponent's,
 * makes the banner that Play shows, and its start button leads to mode select.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class TitleManager : MonoBehaviour
{
	public string bannerAdUnitId = string.Empty;

	void Start ()
	{
		Globals.myPlayerName = SaveInfo.getSavedPlayerName ();
		Globals.myWinCount = SaveInfo.getSavedWinCount ();
		Globals.myLoseCount = SaveInfo.getSavedLoseCount ();
		Globals.opPlayerName = string.Empty;
		Globals.opWinCount = 0;
		Globals.opLoseCount = 0;
		if (Globals.g_UseAdmobFlag && Globals.bannerView == null) {
			Globals.bannerView = new BannerView (bannerAdUnitId, AdSize.Banner, AdPosition.Bottom);
		}
	}

	public void startButtonFunction ()
	{
		SceneManager.LoadScene ("Multi");
	}
}
