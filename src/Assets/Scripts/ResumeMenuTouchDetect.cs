/*
 * Runs the resume offer of the finish menu, which has one of two yes buttons (paid by XP or by an
 * ad) plus a no button. The menu's opener calls ShowYesXpButton or ShowYesAdButton, which decides
 * which yes button is present and whether it accepts taps. Update then checks each frame which
 * tagged object was hit, and either resumes the level, charges XP, plays an ad or hands over to
 * the game-over menu.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ResumeMenuTouchDetect : MonoBehaviour
{
    public GameObject levelControlGameObject;
    public FinishMenuController finishMenuController;
    public string resumeButtonTag;
    public GameObject yesXpButton;
    public GameObject yesAdButton;
    public GameObject noButton;
    public int resumeXpCost;

    private ILevelController levelControl;
    private Camera mainCamera;
    private bool isYesButtonClickable;

    private void Start()
    {
        levelControl = levelControlGameObject.GetComponent<ILevelController>();
        mainCamera = Camera.main;
    }

    // Called when the menu opens, possibly before Start.
    public void ShowYesXpButton()
    {
        // These use neither levelControl nor mainCamera, so they work even when Start has not yet
        // run.
        ShowYesButton(yesXpButton, yesAdButton, GameController.instance.GetXpScore() >= resumeXpCost);
    }

    public void ShowYesAdButton()
    {
        ShowYesButton(yesAdButton, yesXpButton, AdsManger.instance.IsReady(AdsManger.instance.resumePlacementId));
    }

    private void ShowYesButton(GameObject shown, GameObject hidden, bool clickable)
    {
        shown.SetActive(true);
        hidden.SetActive(false);
        isYesButtonClickable = clickable;
        SpriteRenderer renderer = shown.GetComponent<SpriteRenderer>();
        Color color = renderer.color;
        // A button that cannot be used is drawn at alpha 0.3, which Scene prints as faded.
        renderer.color = new Color(color.r, color.g, color.b, clickable ? 1f : 0.3f);
    }

    private void Update()
    {
        // Any returned value other than the three buttons, including none, leaves this frame
        // without effect.
        GameObject hitObj = Utility.FindHitGameObjectWithTag(mainCamera, resumeButtonTag);

        if (hitObj == yesXpButton || hitObj == yesAdButton)
        {
            if (!isYesButtonClickable)
            {
                AudioController.instance.PlayButtonUninteractableClip();
            }
            else if (hitObj == yesXpButton)
            {
                AudioController.instance.PlayButtonClickedClip();
                // XP is charged and the menu closed only when the level accepts the resume.
                if (levelControl.ResumeGame())
                {
                    GameController.instance.SubXpScore(resumeXpCost);
                    finishMenuController.End();
                }
            }
            else
            {
                // The ad is shown after the click sound ends, and its result arrives in
                // HandleAdShowResult.
                AudioController.instance.PlayButtonClickedClip(() => AdsManger.instance.ShowAd(AdsManger.instance.resumePlacementId, HandleAdShowResult));
            }
        }
        else if (hitObj == noButton)
        {
            AudioController.instance.PlayButtonClickedClip();
            finishMenuController.ShowGameOverMenu();
        }
    }

    private void HandleAdShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // An ad watched to the end resumes the level without any XP charge. Skipped or
                // failed ads only log, leaving the menu as it was.
                if (levelControl.ResumeGame())
                {
                    finishMenuController.End();
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("AD SKIPPED");
                break;
            case ShowResult.Failed:
                Debug.LogError("AD failed to be shown");
                break;
        }
    }
}
