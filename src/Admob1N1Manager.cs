/*
 * Loads one interstitial and one rewarded ad in Start, and requests a new ad of each kind as soon
 * as the old one closes. The Show methods only log when their ad is not loaded yet. A rewarded ad
 * that pays out calls AddCoinReward on SushiCatsManager through _scM, which must be set before a
 * reward arrives.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class Admob1N1Manager : MonoBehaviour
{
    public SushiCatsManager _scM;

    // Google's sample ad units, which always serve test ads.
    string interstitialId = "ca-app-pub-3940256099942544/1033173712";
    string rewardedId = "ca-app-pub-3940256099942544/5224354917";

    InterstitialAd interstitial;
    RewardedAd rewardedAd;

    void Start()
    {
        RequestInterstitial();
        RequestRewardedAd();
    }

    void RequestInterstitial()
    {
        interstitial = new InterstitialAd(interstitialId);
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    void RequestRewardedAd()
    {
        rewardedAd = new RewardedAd(rewardedId);
        rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;
        rewardedAd.LoadAd(new AdRequest.Builder().Build());
    }

    public void ShowInterstitialAd()
    {
        // interstitial is only created in Start, so Start must have run before this is called.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            Debug.Log("Interstitial ad is not loaded yet.");
        }
    }

    public void ShowRewardAd()
    {
        if (rewardedAd.IsLoaded())
        {
            rewardedAd.Show();
        }
        else
        {
            Debug.Log("Rewarded ad is not loaded yet.");
        }
    }

    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("Interstitial ad closed.");
        // This replaces the closed ad object with a fresh one and requests it right away.
        RequestInterstitial();
    }

    void HandleUserEarnedReward(object sender, Reward args)
    {
        Debug.Log("Rewarded ad: reward earned.");
        _scM.AddCoinReward();
    }

    void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        RequestRewardedAd();
    }
}
