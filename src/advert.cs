/*
 * Wraps the rewarded video ad and keeps one loaded ad at a time. showRewardedAd stores the reward
 * kind and a container before showing, and the reward handler reads them back. A "revive" reward
 * revives the run through the gameManager, while a "coin" reward gifts coinReward coins and hides
 * the stored container. Any other kind gives nothing.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class advert : MonoBehaviour
{
    public static advert instance;
    public gameManager gameManagerScript;
    public int coinReward;
    public RewardedAd rewardedAd;
    private string rewardType;
    private GameObject rewardContainer;

    void Awake()
    {
        // Set in Awake, so the instance exists as soon as the component is added and before any
        // Start.
        instance = this;
    }

    void Start()
    {
        RequestRewardedAd();
    }

    public void RequestRewardedAd()
    {
        if (rewardedAd != null)
        {
            rewardedAd.Destroy();
        }
        rewardedAd = new RewardedAd("YOUR_REWARDED_AD_UNIT_ID");
        rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
        // A closed ad triggers a fresh request, as for the interstitial.
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;
        AdRequest request = new AdRequest.Builder().Build();
        rewardedAd.LoadAd(request);
    }

    public void showRewardedAd(string type, GameObject coinContainer)
    {
        // With no ad loaded the call does nothing and keeps the earlier kind and container.
        if (rewardedAd.IsLoaded())
        {
            rewardType = type;
            rewardContainer = coinContainer;
            rewardedAd.Show();
        }
    }

    public void HandleUserEarnedReward(object sender, Reward args)
    {
        if (rewardType == "revive")
        {
            gameManagerScript.revive();
        }
        else if (rewardType == "coin")
        {
            gameManagerScript.giftCoins(coinReward);
            rewardContainer.SetActive(false);
        }
    }

    public void HandleRewardedAdClosed(object sender, System.EventArgs args)
    {
        RequestRewardedAd();
    }
}
