/*
 * Wraps Unity Ads behind a static instance set in Awake and keeps the three placement ids as
 * fields. IsReady and ShowAd pass straight through to Advertisement, and ShowAd hands the caller's
 * action the ShowResult.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManger : MonoBehaviour
{
    public static AdsManger instance;

    public string practiseDoubleXPPlacementId = "practiseDoubleXP";
    public string arenaRefillPlacementId = "arenaRefill";
    public string resumePlacementId = "resume";

    void Awake()
    {
        instance = this;
    }

    public bool IsReady(string placementId)
    {
        return Advertisement.IsReady(placementId);
    }

    public void ShowAd(string placementId, Action<ShowResult> onResult)
    {
        Advertisement.Show(placementId, new ShowOptions { resultCallback = onResult });
    }
}
