// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: no ads are fetched or
// drawn. Show and Hide log and set what the screen shows.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdSize { Banner }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        public bool visible { get; private set; }

        public BannerView(string adUnitId, AdSize size, AdPosition position) { }

        public void Show()
        {
            visible = true;
            Debug.Log("banner shown");
        }

        public void Hide()
        {
            visible = false;
            Debug.Log("banner hidden");
        }
    }

    public class RewardBasedVideoAd { }
}
