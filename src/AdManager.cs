using System;
using FyberPlugin;
using UnityEngine;

/// <summary>
/// Singleton front for the ad network. Keeps one rewarded and one interstitial ad loaded, shows
/// them, and reports how each rewarded ad ended to the screen that asked for it.
/// </summary>
public class AdManager : MonoBehaviour
{
    /// <summary>
    /// The screen or popup that showed a rewarded ad; each listener handles only its own.
    /// </summary>
    public enum RewardedAdFrom { Revive, BigButton, TrySkin, OpenSkin }

    /// <summary>
    /// Named after the ad network's end messages.
    /// </summary>
    public enum RewardedVideoResult { CLOSE_FINISHED, CLOSE_ABORTED, ERROR }

    public delegate void RewardedAdActions(RewardedAdFrom from, AdStatus status, RewardedVideoResult result);

    /// <summary>
    /// Occurs when a rewarded ad ends.
    /// </summary>
    public static event RewardedAdActions OnRewardedAdResult;

    private static AdManager instance;

    public static AdManager Instance { get { return instance; } }

    [SerializeField]
    private string appId;

    /// <summary>
    /// Rounds shorter than this, in seconds, are not followed by an interstitial.
    /// </summary>
    [SerializeField]
    private float minimumGameLength;

    private Ad rewardedAd;
    private Ad interstitialAd;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        Fyber.Start(appId);
        RequestRewardedAd();
        RequestInterstitialAd();
    }

    public bool IsRewardedAdLoaded()
    {
        return rewardedAd != null;
    }

    public bool CanShowRewardedAd()
    {
        return IsRewardedAdLoaded();
    }

    /// <summary>
    /// Asks for a rewarded ad; the ad is kept when one comes.
    /// </summary>
    public void RequestRewardedAd()
    {
        Fyber.Request(AdFormat.RewardedVideo, ad => rewardedAd = ad, format => { });
    }

    /// <summary>
    /// Shows the loaded rewarded ad. When it ends, OnRewardedAdResult tells the source how, and
    /// the next ad is requested.
    /// </summary>
    public void ShowRewardedAd(RewardedAdFrom from)
    {
        Ad ad = rewardedAd;
        rewardedAd = null;
        ad.Start(result =>
        {
            if (OnRewardedAdResult != null)
            {
                OnRewardedAdResult(from, result.Status, (RewardedVideoResult)Enum.Parse(typeof(RewardedVideoResult), result.Message));
            }
            RequestRewardedAd();
        });
    }

    public bool CanShowInterstitialAd(float gameLength)
    {
        return interstitialAd != null && gameLength >= minimumGameLength;
    }

    public void ShowInterstitialAd()
    {
        Ad ad = interstitialAd;
        interstitialAd = null;
        ad.Start(result => RequestInterstitialAd());
    }

    private void RequestInterstitialAd()
    {
        Fyber.Request(AdFormat.Interstitial, ad => interstitialAd = ad, format => { });
    }
}
