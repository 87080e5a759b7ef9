/*
 * Handles taps on the game-over menu. PrepareForActive, called before the menu opens, shows either
 * the practice buttons (watch ad, play again, home) or the single arena return button, and moves
 * the plates to suit. Update checks once per activation whether the double-XP ad is ready and dims
 * the ad button if it is not. It then acts on any tapped object carrying gameOverButtonTag. Play
 * again and home credit the run's XP and then restart the level or load the "Main" scene. The
 * arena button credits XP and shows the arena menu. A finished ad doubles the XP before it is
 * credited. OnDisable clears the flags so the next activation checks ad readiness again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameOverMenuTouchDetect : MonoBehaviour
{
    public PlayModeController playModeController;
    public GameObject levelControlGameObject;
    public XPController xpController;
	public FinishMenuController finishMenuController;
    public string gameOverButtonTag;
    public GameObject watchAdButton;
    public GameObject playAgainButton;
    public GameObject homePageButton;
    public GameObject arenaReturnButton;
    public GameObject textPlate;
    public GameObject banner;
    public GameObject xpPlate;
    private ILevelController levelControl;
    private Camera mainCamera;
    private SpriteRenderer watchAdButtonRenderer;

    private bool isWatchAdButtonClickable;
    /// <summary>
    /// This is the alpha the ad button gets while it is not clickable.
    /// </summary>
    private float alphaValue = 0.3f;

	private float elapsedTimeSinceButtonFreezeStart;
    /// <summary>
    /// For up to this many seconds after an ad press, every practice-mode tap is ignored.
    /// HandleAdShowResult ends the freeze earlier.
    /// </summary>
    private float buttonFreezeTime = 3f;
    private bool isWatchAdButtonPressed = false;

    private bool isWatchAdEligibilityChecked = false;
    private Vector3 textPlatePosition = new Vector3(0f, 1.53f, 0f);
	private Vector3 xpPlatePosition = new Vector3(0f, 0f, 0f);
    private Vector3 arenaTextPlatePosition = new Vector3(0f, 0.7f, 0f);
	private Vector3 arenaXpPlatePosition = new Vector3(0f, -1.5f, 0f);

    private void Start()
    {
        levelControl = levelControlGameObject.GetComponent<ILevelController>();
        mainCamera = Camera.main;
        watchAdButtonRenderer = watchAdButton.GetComponent<SpriteRenderer>();
	}

    public void PrepareForActive()
    {
        if(GameController.instance.isInPractiseMode)
        {
			watchAdButton.SetActive(true);
			playAgainButton.SetActive(true);
			homePageButton.SetActive(true);
			arenaReturnButton.SetActive(false);
			textPlate.transform.localPosition = textPlatePosition;
			// The banner shares the text plate's position in both layouts.
			banner.transform.localPosition = textPlatePosition;
            xpPlate.transform.localPosition = xpPlatePosition;
		}
        else
        {
			watchAdButton.SetActive(false);
			playAgainButton.SetActive(false);
			homePageButton.SetActive(false);
			arenaReturnButton.SetActive(true);
			textPlate.transform.localPosition = arenaTextPlatePosition;
			banner.transform.localPosition = arenaTextPlatePosition;
            xpPlate.transform.localPosition = arenaXpPlatePosition;
        }
    }

    private void OnDisable()
    {
		isWatchAdEligibilityChecked = false;
		isWatchAdButtonPressed = false;
    }

    private void Update()
    {
        // Ad readiness is checked only once per activation, so an ad that becomes ready later does
        // not re-enable the button until the menu is reopened.
        if (!isWatchAdEligibilityChecked)
        {
            if (AdsManger.instance.IsReady(AdsManger.instance.practiseDoubleXPPlacementId))
            {
				EnableWatchAdButton();
            }
            else
            {
				DisableWatchAdButton();
            }
			isWatchAdEligibilityChecked = true;
		}

		if (isWatchAdButtonPressed)
		{
			elapsedTimeSinceButtonFreezeStart += Time.deltaTime;

			if (elapsedTimeSinceButtonFreezeStart > buttonFreezeTime)
			{
				elapsedTimeSinceButtonFreezeStart = 0f;
				isWatchAdButtonPressed = false;
			}
		}

        GameObject hitObj = Utility.FindHitGameObjectWithTag(mainCamera, gameOverButtonTag);

        if (GameController.instance.isInPractiseMode)
        {
            // A null hit means nothing tagged was tapped this frame.
            if (!isWatchAdButtonPressed && hitObj != null)
            {
				if (hitObj == watchAdButton)
                {
			        if (isWatchAdButtonClickable)
			        {
			            isWatchAdButtonPressed = true;
						// The ad opens from the click sound's callback rather than immediately.
						AudioController.instance.PlayButtonClickedClip(delegate
						{
							AdsManger.instance.ShowAd(AdsManger.instance.practiseDoubleXPPlacementId, HandleAdShowResult);
						});
					}
			        else
			        {
						AudioController.instance.PlayButtonUninteractableClip();
					}
				}
				else if (hitObj == playAgainButton)
                {
                    AudioController.instance.PlayButtonClickedClip();
					finishMenuController.End();
                    // XP is credited before the level restarts, so it includes any doubling from a
                    // finished ad.
                    GameController.instance.AddXpScore(xpController.GetXPScore());
                    levelControl.StartGame();
                }
				else if (hitObj == homePageButton)
                {
                    AudioController.instance.PlayButtonClickedClip();
                    GameController.instance.AddXpScore(xpController.GetXPScore());
					SceneManager.LoadScene("Main");
                }
            }
        }
        else
        {
            // Arena mode ignores the ad freeze and only reacts to the return button.
            if (hitObj == arenaReturnButton)
            {
                AudioController.instance.PlayButtonClickedClip();
				finishMenuController.End();
				GameController.instance.AddXpScore(xpController.GetXPScore());
                playModeController.ShowArenaMenu();
            }
        }
    }

    private void DisableWatchAdButton()
    {
        isWatchAdButtonClickable = false;
        ChangeWatchAdButtonAlpha(alphaValue);
    }

    private void EnableWatchAdButton()
    {
        isWatchAdButtonClickable = true;
        ChangeWatchAdButtonAlpha(1f);
    }

    private void ChangeWatchAdButtonAlpha(float alpha)
    {
        Color color = watchAdButtonRenderer.color;
        watchAdButtonRenderer.color = new Color(color.r, color.g, color.b, alpha);
    }

    private void HandleAdShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // After one finished ad, the button stays dimmed for the rest of this activation,
                // because readiness is not checked again until OnDisable.
                DisableWatchAdButton();
                StartCoroutine(HonorAward(0.3f));
                break;
            case ShowResult.Skipped:
                Debug.Log("AD SKIPPED");
                break;
            case ShowResult.Failed:
                Debug.LogError("AD failed to be shown");
                break;
        }
		// Every result ends the freeze, whether the ad finished, was skipped or failed.
		isWatchAdButtonPressed = false;
	}

    private IEnumerator HonorAward(float deltaTime)
    {
        // The award waits 0.3 seconds, then doubles the XP and shows it.
        yield return new WaitForSeconds(deltaTime);
		AudioController.instance.PlayXPDoubleClip();
		xpController.DoubleXPScore();
		xpController.ShowXP();
	}
}
