/*
 * Shows ads by calling a static showKds method on an Android Java class, and reacts to ad
 * callbacks by moving the game on through GameManager. raInt holds a 0/1 flag: when set to 0 in
 * the Inspector, Start loads it from PlayerPrefs, and every interstitial close or leave sets it
 * back to 1. When endls is true, callbacks make no GameManager calls. The rewarded path hides
 * DoubADButton and calls GOMenu.RewardDouble right after the Java call, without waiting for any
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AdMngr : MonoBehaviour
{

    public int en;
    public GameManager gm;
    public bool endls;
    public GameObject DoubADButton;
    bool rdy;
    public GOMenu goman;

    public int raInt = 1;
    void Start()
    {
        // Only an Inspector value of 0 reads the stored preference; the default of 1 skips all
        // loading in Start.
        if (raInt == 0)
        {
            raInt = PlayerPrefs.GetInt("rmvd");
            // With "rmvd" equal to 1, loading is scheduled after 4 seconds only when endls is
            // true; either way Start returns here.
            if (raInt == 1) { if (endls) { Invoke("LoadingAds", 4f); } return; }
            else { if (PlayerPrefs.GetInt("From") == 1) { Invoke("LoadingAds", 4f); return; } }
            LoadingAds();
        }
    }

    void LoadingAds()
    {
    }


    void RequestInterstitial()
    {
    }
    void RequestRewardBasedVideo()
    {
    }

    public void ShowInterstitial()
    {
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic("showKds", new object[] { "interstitial", 2 });
    }
    public void Noads()
    {
        raInt = 1;
    }
    public void Check2x()
    {
        DoubADButton.SetActive(true);
    }
    public void ShowRewardBasedVideo()
    {
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic("showKds", new object[] { "video", 4 });
        DoubADButton.SetActive(false);
        goman.RewardDouble();
    }
    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
        // If rdy is set, it is cleared first so a later close takes the ProceedNext branch.
        if (rdy)
        {
            rdy = false;
            raInt = 1;
            if (endls) { }
            else { gm.ExtraPwr(en); }
        }
        else
        {
            raInt = 1;
            if (!endls)
            {
                gm.ProceedNext();
            }
        }
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        // Does the same as the close handler's branch for when rdy is unset.
        raInt = 1;
        if (!endls)
        {
            gm.ProceedNext();
        }
        print("HandleInterstitialLeftApplication event received");
    }

    #endregion
    #region RewardedVideo callback handlers

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Only logs; the reward was already given in ShowRewardBasedVideo.
        print("HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    #endregion
}
