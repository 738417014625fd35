/*
 * Lets the player try a skin for one game after a spin animation. The spin is free on the first
 * try ever or when no rewarded ad is loaded; otherwise it ends with a rewarded ad tagged TrySkin.
 * Both paths wait a fixed five seconds. The free path then starts the game with the stored skin
 * index, and the ad path does so only when the shared ad event reports a finished view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrySkinPopup : MonoBehaviour
{
    public Animator SpinAnim;
    int skinIndex;
    bool isFree;
    WaitForSeconds waitForAnim = new WaitForSeconds(5f);

    public bool TryButtonClicked
    {
        // Stored in PlayerPrefs, so the free first try is granted once for as long as that saved
        // value lasts, not once per session.
        get { return PlayerPrefs.GetInt("TryButtonClicked", 0) == 1; }
        set { PlayerPrefs.SetInt("TryButtonClicked", value ? 1 : 0); }
    }

    private void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnTryAdWatched;
    }

    private void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnTryAdWatched;
        isSpin = false;
    }

    public void ShowScreen(Sprite SkinImage, int SkinIndex)
    {
        // The popup is activated before Spin because a coroutine cannot start on an inactive
        // object.
        this.gameObject.SetActive(true);
        skinIndex = SkinIndex;
        Spin( !AdManager.Instance.IsRewardedAdLoaded());
    }

    float currentDist;
    bool isSpin;
    float MaxD, MinD;
    int randWatchPoint;
    private void Spin(bool free =false)
    {
        isFree = free;
        if (!TryButtonClicked)
        {
            isFree = true;
            TryButtonClicked = true;
        }

        if (isFree)
            StartCoroutine(StartFree());
        else
            StartCoroutine(StartAd());

    }

    float Dist;

    IEnumerator StartFree()
    {
        SpinAnim.Play("SpinFree", 0, 0f);
        yield return waitForAnim;
        StartGameWithSkin();

    }

    IEnumerator StartAd()
    {
        SpinAnim.Play("SpinAd", 0, 0f);
        yield return waitForAnim;
        // Availability is checked again after the wait, because the ad may have become unavailable
        // during the spin.
        if (AdManager.Instance.IsRewardedAdLoaded())
        {
            DataManager.RewardedAdCount++;
            AnalyticManager.SetRewardedFirebaseAnalyticUserProperty(DataManager.RewardedAdCount);

            AdManager.Instance.ShowRewardedAd(AdManager.RewardedAdFrom.TrySkin);
        }
    }

    private void StartGameWithSkin()
    {
        // Deactivating first also runs OnDisable, which unsubscribes this popup from the ad event.
        this.gameObject.SetActive(false);
        GameManager.Instance.StartGameWithSkin(skinIndex);
    }

    private void AdManager_OnTryAdWatched(AdManager.RewardedAdFrom from,FyberPlugin.AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (from == AdManager.RewardedAdFrom.TrySkin)
        {
            if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED) 
            {
                AnalyticManager.SendEvent("AD_Try");
                AnalyticManager.LogUI_PopupEvent("AD_Try", string.Empty);

                StartGameWithSkin();
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
