/*
 * Drives the end-of-run panel through Animator triggers. Both resume variants first set up the
 * game-over menu for the current mode, then activate the panel and choose which "yes" button the
 * resume menu shows. ShowGameOverMenu slides in the game-over part and, outside practice mode,
 * posts the current score to the level's leaderboard. Awake hides the panel at startup.
 */
using UnityEngine;

public class FinishMenuController : MonoBehaviour
{
    public XPController xpController;
    public ResumeMenuTouchDetect resumeMenuController;
    public GameOverMenuTouchDetect gameOverMenuController;
    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        gameObject.SetActive(false);
    }

    public void ShowResumeXpMenu()
    {
        AudioController.instance.PlayResumeMenuPopUpClip();
		// The game-over layout is set for practice or arena mode before the panel becomes visible.
		gameOverMenuController.PrepareForActive();
        gameObject.SetActive(true);
        resumeMenuController.ShowYesXpButton();
        animator.SetTrigger("ResumeMenuSlideIn");
    }

    public void ShowResumeAdMenu()
    {
        AudioController.instance.PlayResumeMenuPopUpClip();
        gameOverMenuController.PrepareForActive();
		gameObject.SetActive(true);
		resumeMenuController.ShowYesAdButton();
        animator.SetTrigger("ResumeMenuSlideIn");
    }

    public void ShowGameOverMenu()
    {
        animator.SetTrigger("GameOverMenuSlideIn");

        if (!GameController.instance.isInPractiseMode)
        {
            GameController.instance.PostToLeaderBoard(resumeMenuController.levelControlGameObject.GetComponent<ILevelController>().GetLevelIndex(), xpController.scoreController.GetCurrentScore());
        }

    }

    public void End()
    {
        animator.SetTrigger("End");
		// The trigger fires before deactivation, while the Animator is still active to receive it.
		gameObject.SetActive(false);
    }

    public void ShowXp()
    {
        xpController.ShowXP();
    }
}
