/*
 * Runs a timed level in which a row of nuggets scrolls left and the player taps the button whose
 * sprite id matches the current nugget. Start sizes the layout so five sprites and four gaps span
 * the camera width, spawns nuggetNum nuggets once, and caches the level's best-score handlers.
 * StartGame calls Reset, which re-randomises the nuggets and resets the score, buttons and
 * progress. A correct tap scores, advances currentNuggetIndex and starts ForwardNuggets, which
 * recycles the head nugget once it has left the screen and slides every nugget one slot. A wrong
 * tap or the time running out calls SuspendGame, which saves a new best score and picks a menu
 * from suspendedNum and the play mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class FixedTimeLevelControl : MonoBehaviour, ILevelController
{
    public int levelIndex;
    public ButtonController buttonController;
    public FinishMenuController finishMenuController;
    public AppraisalController appraisalController;
    public ProgressController progressController;
    public int[] buttonSpriteIds;
    public ScoreController scoreController;
    public float gamePlayTime;
    public float nuggetTransitionTime;

    public GameObject nuggetPrefab;
    public float nuggetSpawnPositionX;
    public float nuggetSpawnPositionY;

    public int nuggetNum;
    public Sprite[] nuggetSprites;
    public int[] nuggetSpriteIds;

    private NuggetEntity[] nuggetEntities;

    private Camera mainCamera;
    private float camWidth;
    private float spriteWidth;
    private float gapBetweenNuggets;
    private float nuggetTransitionDistance;
    private float nuggetTransitionSpeed;

    private float visibleEntryX;
    private float visibleExitX;
    private float deadZoneX;
    private int[] bestLeaderBoardScores = new int[3];


    private bool isFirstUpdate = true;
    private int suspendedNum = 0;

    private int bestPractiseScore;


    private int previousRandomIndex = -1;

    private float elapsedTimeSinceStart;
    private int headIndex;
    private int endIndex;
    private int currentNuggetIndex = 0;
	private bool isGameRunning = false;

    private GameController.GetBestScoreHandler getBestScoreHandler;
    private GameController.SetBestScoreHandler setBestScoreHandler;

    private void Start()
    {
        mainCamera = Camera.main;
        // An orthographic size is half the view height, so the width is aspect × 2 × size. For
        // example, aspect 0.5625 and size 5 give 5.625.
        camWidth = mainCamera.aspect * 2.0f * mainCamera.orthographicSize;

        spriteWidth = nuggetSprites[0].bounds.size.x;
        // Five sprites plus four equal gaps fill the width. With camWidth 5.625 and sprite width
        // 0.8, the gap is (5.625 − 4) / 4 = 0.40625 and one slot is 1.20625.
        gapBetweenNuggets = (camWidth - spriteWidth * 5) / 4;
        nuggetTransitionDistance = spriteWidth + gapBetweenNuggets;
        nuggetTransitionSpeed = nuggetTransitionDistance / nuggetTransitionTime;

        // A nugget centre half a sprite beyond the half-width is fully off screen. visibleExitX is
        // the same point on the left side.
        visibleEntryX = (camWidth + spriteWidth) / 2;
        visibleExitX = -visibleEntryX;
        deadZoneX = -visibleEntryX;

        endIndex = nuggetNum - 1;
        nuggetEntities = new NuggetEntity[nuggetNum];
        InitialiseNuggetEntities();

        getBestScoreHandler = GameController.instance.levelIndexToGetBestScoreHandler[levelIndex];
        setBestScoreHandler = GameController.instance.levelIndexToSetBestScoreHandler[levelIndex];
    }

    public int GetLevelIndex()
    {
        return levelIndex;
    }

	private void InitialiseNuggetEntities()
    {
        float nuggetPositionX = nuggetSpawnPositionX;
        // This local shadows the field of the same name and adds this object's Y to the configured
        // offset.
        float nuggetSpawnPositionY = transform.position.y + this.nuggetSpawnPositionY;
        for (int i = 0; i < nuggetNum; i++)
        {
            GameObject go = Instantiate(nuggetPrefab, new Vector3(nuggetPositionX, nuggetSpawnPositionY, 0f), Quaternion.identity);
            go.transform.parent = this.transform;
            nuggetEntities[i] = go.GetComponent<NuggetEntity>();
            nuggetPositionX = nuggetPositionX + spriteWidth + gapBetweenNuggets;
        }
    }

    private void ResetNuggetEntities()
    {
        float nuggetPositionX = nuggetSpawnPositionX;
        for (int i = 0; i < nuggetNum; i++)
        {
            // A roll that repeats the previous sprite is re-rolled once, so repeats become less
            // likely but can still occur. previousRandomIndex carries over from one nugget to the
            // next.
            int randomIndex = Random.Range(0, nuggetSprites.Length);
            if (randomIndex == previousRandomIndex)
            {
                randomIndex = Random.Range(0, nuggetSprites.Length);
            }
            previousRandomIndex = randomIndex;
            nuggetEntities[i].ChangeSpriteAndId(nuggetSprites[randomIndex], nuggetSpriteIds[randomIndex]);
            nuggetEntities[i].SetPositionX(nuggetPositionX);
            nuggetPositionX = nuggetPositionX + spriteWidth + gapBetweenNuggets;
        }
    }

    public void StartGame()
    {
        // The analytics event is only sent once the level has a stored best score above zero.
        if (getBestScoreHandler() > 0)
        {
            Analytics.CustomEvent("GamePlay", new Dictionary<string, object>
            {
                { "LevelNum", "Level" + levelIndex },
                { "LevelBestScore", getBestScoreHandler() },
                { "PlayMode", GameController.instance.isInPractiseMode ? "Practise" : "Arena" },
                { "OverallXP", GameController.instance.GetXpScore() },
            });
        }
		// Everything is reset before isGameRunning is set, so Update never sees a half-reset
		// state.
		Reset();
        isGameRunning = true;
        progressController.StartTransition(gamePlayTime);
    }

	public void Reset()
    {
        foreach (NuggetEntity nuggetEntity in nuggetEntities)
        {
			nuggetEntity.ResetAnimation();
        }
        buttonController.Reset();
        scoreController.Reset();
        progressController.Reset();
        // The best score is read before play because SuspendGame may overwrite it. The appraisal
        // can then compare this run with the previous best.
        bestPractiseScore = getBestScoreHandler();
        if (!GameController.instance.isInPractiseMode)
        {
            GameController.instance.GetUserBestScoresFromLeaderBoard(levelIndex, bestLeaderBoardScores);
        }
        suspendedNum = 0;
        elapsedTimeSinceStart = 0f;
        // The frame the game starts on is not counted toward gamePlayTime.
        isFirstUpdate = true;
		headIndex = 0;
		endIndex = nuggetNum - 1;
		currentNuggetIndex = 0;
		previousRandomIndex = -1;
        ResetNuggetEntities();

    }

    public bool ResumeGame()
    {
        // Resuming waits 0.3 seconds before input is accepted again.
        return ResumeGame(0.3f);
    }

    public bool ResumeGame(float deltaTime)
    {
        // SuspendGame increments suspendedNum after every suspension. Wrong taps allow resuming
        // after the first and second suspensions (counts 1 and 2) but not after the third (count
        // 3). A time-out sets 2 before suspending, so the count becomes 3 and resuming is refused.
        if (suspendedNum <= 2)
        {
            StartCoroutine(ResumeGameCoroutine(deltaTime));
            return true;
        }
        return false;
    }

    private IEnumerator ResumeGameCoroutine(float deltaTime)
    {
        yield return new WaitForSeconds(deltaTime);
		isGameRunning = true;
        progressController.Resume();
	}

    private void SuspendGame()
    {
        progressController.Pause();
        int currentScore = scoreController.GetCurrentScore();
        // The stored best score is only replaced when this run beats it.
        if (currentScore > getBestScoreHandler())
        {
            setBestScoreHandler(currentScore);
        }
        isGameRunning = false;
        buttonController.Reset();
        // The count before this suspension chooses the menu. Below 1 gives the XP resume menu.
        // Exactly 1 in arena mode gives the ad resume menu, and in practice mode the XP menu
        // again. Above 1 shows the XP resume menu together with the game-over menu.
        if (suspendedNum > 1)
        {
            finishMenuController.ShowResumeXpMenu();
            finishMenuController.ShowGameOverMenu();
        }
        else if(!GameController.instance.isInPractiseMode && suspendedNum == 1)
        {
			finishMenuController.ShowResumeAdMenu();
        }
        else
        {
			finishMenuController.ShowResumeXpMenu();
        }
        if (GameController.instance.isInPractiseMode)
        {
            appraisalController.SetContent(currentScore, bestPractiseScore);
        }
        else
        {
            appraisalController.SetContent(currentScore, bestLeaderBoardScores, bestPractiseScore);
        }
        // The count is incremented last so that the menu choice above uses the value from before
        // this suspension.
        suspendedNum++;
    }

    private bool CheckIfHeadNuggetIsVisibleOnScreen()
    {
        // The head is still visible while its centre is right of the left off-screen point.
        return nuggetEntities[headIndex].GetPositionX() > visibleExitX;
    }
    
    private void IncrementHeadAndEndIndex()
    {
		// The head and tail indices advance together around the ring, so the tail always sits just
		// behind the head.
		headIndex++;
		headIndex %= nuggetNum;
		endIndex++;
		endIndex %= nuggetNum;
    }
    private void IncrementCurrentNuggetIndex()
    {
        currentNuggetIndex++;
		currentNuggetIndex %= nuggetNum;
    }

    private void Update()
    {
        if (isGameRunning)
        {
            if (isFirstUpdate)
            {
                isFirstUpdate = false;
            }
            else
            {
                elapsedTimeSinceStart += Time.deltaTime;
                if (elapsedTimeSinceStart >= gamePlayTime)
                {
                    // Forcing the count to 2 makes SuspendGame take the game-over branch. Its
                    // increment to 3 then makes ResumeGame refuse.
                    suspendedNum = 2;
                    SuspendGame();
                }
            }
            
            int posCode = buttonController.FindPosCodeForTouchedButtons();
            switch (posCode)
            {
                case ButtonController.POS_CODE_LEFT:
                case ButtonController.POS_CODE_UP:
                case ButtonController.POS_CODE_RIGHT:
                case ButtonController.POS_CODE_DOWN:
                case ButtonController.POS_CODE_MID:
                    buttonController.PlayTappedAnimation(posCode);
                    // posCode − 1 indexes buttonSpriteIds, so that array is ordered by position
                    // code offset by one. Any mismatch ends the run through SuspendGame.
                    if (buttonSpriteIds[posCode - 1] == nuggetEntities[currentNuggetIndex].GetId())
                    {
                        nuggetEntities[currentNuggetIndex].StartSolvedAnimation();
                        scoreController.IncrementScore();
                        IncrementCurrentNuggetIndex();
                        // Each correct tap starts its own coroutine. Quick taps therefore overlap
                        // transitions, and each one moves the row one more slot.
                        StartCoroutine(ForwardNuggets());
                        AudioController.instance.PlayInGameButtonTappedClip();
                    }
                    else
                    {
                        SuspendGame();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    private IEnumerator ForwardNuggets()
    {
        if (!CheckIfHeadNuggetIsVisibleOnScreen())
        {
            // The recycled nugget is placed one slot to the right of the current tail, then given
            // a fresh sprite and id.
            float positionX = nuggetEntities[endIndex].GetPositionX() + spriteWidth + gapBetweenNuggets;
            nuggetEntities[headIndex].Reposition(new Vector2(positionX, nuggetSpawnPositionY));
            int randomIndex = Random.Range(0, nuggetSprites.Length);
            if (randomIndex == previousRandomIndex)
            {
                randomIndex = Random.Range(0, nuggetSprites.Length);
            }
            previousRandomIndex = randomIndex;
            nuggetEntities[headIndex].ChangeSpriteAndId(nuggetSprites[randomIndex], nuggetSpriteIds[randomIndex]);

            nuggetEntities[headIndex].ResetAnimation();

            IncrementHeadAndEndIndex();
        }

        float elapsedTimeSinceTransitionStart = 0f;
        yield return null; // 1 frame to get the deltatime
        elapsedTimeSinceTransitionStart += Time.deltaTime;
        while (elapsedTimeSinceTransitionStart < nuggetTransitionTime)
        {
            // Each frame moves the row by that frame's delta time × speed.
            ForwardNuggetsTowardsLeft(Time.deltaTime * nuggetTransitionSpeed);
            yield return null;
            elapsedTimeSinceTransitionStart += Time.deltaTime;
        }

        // one more step to remedy unsynchronized nuggetTransitionTime caused by lag in the device
        float remainingTime = nuggetTransitionTime + Time.deltaTime - elapsedTimeSinceTransitionStart;
        // The loop moved every frame's delta except the last, so this step covers the exact
        // remainder. For example, with nuggetTransitionTime 0.2 and 0.05-second frames, the loop
        // moves 0.15 and exits at 0.2, and this step adds 0.2 + 0.05 − 0.2 = 0.05. That keeps the
        // total at one slot.
        ForwardNuggetsTowardsLeft(remainingTime * nuggetTransitionSpeed);
    }

	private void ForwardNuggetsTowardsLeft(float deltaDis)
    {
        // Every nugget moves, including ones already off screen, so their spacing never changes.
        for (int i = 0; i < nuggetEntities.Length; i++)
        {
            float positionX = nuggetEntities[i].GetPositionX();
            positionX -= deltaDis;
            nuggetEntities[i].SetPositionX(positionX);
        }
    }   
}
