/*
 * Drives the arena menu. Each frame it shows the start button that matches the remaining trial
 * count, or a watch-ad button once trials run out. It swaps the welcome text for the score panel
 * after the first arena play and dispatches taps. Start buttons spend a trial and hand over to the
 * play mode controller's game panel transition. The ad button shows an ad whose result callback
 * refills trials through GameController. Taps are ignored during a panel transition and while an
 * ad result is pending.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class ArenaMenuController : MonoBehaviour
{
    public PlayModeController playModeController;

    public GameObject welcomeText;
    public GameObject scoreAndRankPanel;
    public GameObject watchAdButton;
    public GameObject start1Button;
    public GameObject start2Button;
    public GameObject start3Button;
    public GameObject homeButton;

    public GameObject levelControllerGameObject;
    /// <summary>
    /// Resolved in Start from levelControllerGameObject through the ILevelController interface; it
    /// supplies the level index used for trial and first-play checks.
    /// </summary>
    private ILevelController levelController;

    private Camera mainCamera;
    private SpriteRenderer watchAdButtonRenderer;
    /// <summary>
    /// True only while an ad is ready; tapping a dimmed, non-clickable ad button just plays the
    /// uninteractable sound.
    /// </summary>
    private bool isWatchAdButtonClickable = false;
    /// <summary>
    /// Set when the ad is requested and cleared in HandleAdShowResult, blocking all taps until the
    /// ad reports a result.
    /// </summary>
    private bool isWatchAdButtonPressed = false;

    private bool isWaitingForResponse = false;

    void Start()
    {
        levelController = levelControllerGameObject.GetComponent<ILevelController>();

        mainCamera = Camera.main;

        watchAdButtonRenderer = watchAdButton.GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        // Buttons are rebuilt on the first frame and whenever the trial count changes. They are
        // also rebuilt every frame while the ad button is shown but not clickable, which keeps
        // polling ad readiness until the button can light up.
        if (isFirstUpdate || lastCheckedArenaTrialNum != GameController.instance.GetArenaTrialNum() || (watchAdButton.activeSelf && !isWatchAdButtonClickable))
        {
            isFirstUpdate = false;
            lastCheckedArenaTrialNum = GameController.instance.GetArenaTrialNum();
            ShowButtonAccordingToArenaTrialNum();
        }

        if (GameController.instance.IsFirstPlayInArena(levelController.GetLevelIndex()))
        {
            if (!welcomeText.activeSelf)
            {
                welcomeText.SetActive(true);
                scoreAndRankPanel.SetActive(false);
            }
        }
        else
        {
            if (!scoreAndRankPanel.activeSelf)
            {
                welcomeText.SetActive(false);
                scoreAndRankPanel.SetActive(true);
            }
        }

        // The layout updates above still run with no touch; only tap handling is skipped.
        if (Input.touchCount <= 0 || (watchAdButton.activeSelf && isWatchAdButtonPressed))
        {
            return;
        }

        GameObject touchedButton = Utility.FindHitGameObject(mainCamera);
        if (touchedButton == null || playModeController.IsInTransition() || isWaitingForResponse)
        {
            return;
        }

        if (touchedButton == watchAdButton)
        {
            if (isWatchAdButtonClickable)
            {
                // The pressed flag is set before the request so that no second tap can queue
                // another ad. The ad itself is shown from the callback handed to
                // PlayButtonTappedClip.
                isWatchAdButtonPressed = true;
                AudioController.instance.PlayButtonTappedClip(() => {
                    AdsManger.instance.ShowAd(AdsManger.instance.arenaRefillPlacementId, HandleAdShowResult);
                });
            }
            else
            {
                AudioController.instance.PlayButtonUninteractableClip();
            }
        }
        else if (touchedButton == start1Button)
        {
            // All three start buttons behave alike; which one is visible only reflects the
            // remaining trial count.
            AudioController.instance.PlayButtonTappedClip();
            GameController.instance.DecrementArenaTrialNum(levelController.GetLevelIndex());
            playModeController.TransitionToGamePanel();
        }
        else if (touchedButton == start2Button)
        {
            AudioController.instance.PlayButtonTappedClip();
            GameController.instance.DecrementArenaTrialNum(levelController.GetLevelIndex());
            playModeController.TransitionToGamePanel();
        }
        else if (touchedButton == start3Button)
        {
            AudioController.instance.PlayButtonTappedClip();
            GameController.instance.DecrementArenaTrialNum(levelController.GetLevelIndex());
            playModeController.TransitionToGamePanel();
        }
        else if (touchedButton == homeButton)
        {
            AudioController.instance.PlayButtonTappedClip();
            SceneManager.LoadScene("Main");
        }
    }

    private void HandleAdShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished: // The ad was succesfully shown.
                GameController.instance.RefillArenaTrialNum();
                break;
            case ShowResult.Skipped: // The player skipped the ad, no reward should be provided
                Debug.Log("AD SKIPPED");
                break;
            case ShowResult.Failed: // There was an error displaying the ad, verify your certificate and configuration in the Unity Ads admin site
                Debug.LogError("AD failed to be shown");
                break;
        }
        // Cleared for every result, so a skipped or failed ad leaves the trial count unchanged but
        // unlocks the button again.
        isWatchAdButtonPressed = false;
    }

    //
    //  Private Methods - Display Buttons
    private int lastCheckedArenaTrialNum = 0;
    /// <summary>
    /// Forces the first Update to build the buttons even when the trial count equals the initial
    /// lastCheckedArenaTrialNum of 0.
    /// </summary>
    private bool isFirstUpdate = true;
    private void ShowButtonAccordingToArenaTrialNum()
    {
        // Everything is hidden first so that only the button matching the current count remains
        // visible.
        watchAdButton.SetActive(false);
        start1Button.SetActive(false);
        start2Button.SetActive(false);
        start3Button.SetActive(false);

        int arenaTrialNum = GameController.instance.GetArenaTrialNum();
        if (arenaTrialNum == 3)
        {
            start3Button.SetActive(true);
        }
        else if (arenaTrialNum == 2)
        {
            start2Button.SetActive(true);
        }
        else if (arenaTrialNum == 1)
        {
            start1Button.SetActive(true);
        }
        else if (arenaTrialNum <= 0)
        {
            watchAdButton.SetActive(true);
            // A ready ad shows the button at full opacity; otherwise it is dimmed to 0.3.
            if (AdsManger.instance.IsReady(AdsManger.instance.arenaRefillPlacementId))
            {
                isWatchAdButtonClickable = true;
                ChangeWatchAdButtonAlpha(1.0f);
            }
            else
            {
                isWatchAdButtonClickable = false;
                ChangeWatchAdButtonAlpha(0.3f);
            }
        }
    }

    //
    // Private Methods - Others
    private void ChangeWatchAdButtonAlpha(float alpha)
    {
        // Only alpha changes; the renderer's tint is kept.
        Color originalColor = watchAdButtonRenderer.color;
        watchAdButtonRenderer.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
    }
}
