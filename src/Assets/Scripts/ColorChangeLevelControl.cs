/*
 * Runs a level in which a row of coloured nuggets scrolls left. The player must tap the button
 * whose colour id matches the current unsolved nugget before it reaches the dead zone at the left
 * edge. A fixed set of nugget entities is reused as a ring: once the leftmost leaves the screen,
 * it moves behind the rightmost with a new random sprite and colour. Speed grows linearly with
 * elapsed time up to a cap, and multi-button gesture codes from ButtonController trigger slow,
 * clear and jump combos. A wrong tap or a missed nugget suspends the game, saves the best score
 * and shows menus and the appraisal; ResumeGame can restart play after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class ColorChangeLevelControl : MonoBehaviour, ILevelController
{
    public int levelIndex;
    public FinishMenuController finishMenuController;
    public AppraisalController appraisalController;
    public ScoreController scoreController;
    public ButtonController buttonController;
    public ComboController clearComboController;
    public ComboController jumpComboController;
    public ComboController slowComboController;

    public Sprite[] buttonSprites;
    public Color[] buttonSpriteColors;
    /// <summary>
    /// Parallel to buttonSpriteColors and the button order: the button with code n matches nuggets
    /// that carry buttonSpriteColorIds[n - 1].
    /// </summary>
    public int[] buttonSpriteColorIds;

    public GameObject nuggetPrefab;
    public float nuggetSpawnPositionY;
    public int nuggetNum;
    public Sprite[] nuggetSprites;

    public float initialSpeedMultiplier;
    public float speedUpMultiplier;
    public float highestSpeedCappingPercent;

    private GameController.GetBestScoreHandler getBestScoreHandler;
    private GameController.SetBestScoreHandler setBestScoreHandler;
    /// <summary>
    /// Filled by GameController in arena mode and handed to AppraisalController, which checks slots
    /// 2, 1 and 0.
    /// </summary>
    private int[] bestLeaderBoardScores = new int[3];

    /// <summary>
    /// Used as a ring: headIndex is the leftmost nugget, endIndex the rightmost, and
    /// currentNuggetIndex the next one to solve. All three wrap modulo nuggetNum.
    /// </summary>
    private NuggetEntity[] nuggetEntities;
    private Camera mainCamera;
    private float camWidth;
    private float initialSpeedInUnit;
    private float spriteWidth;
    private float gapBetweenNuggets;
    private float visibleEntryX;
    private float visibleExitX;
    private float deadZoneX;

    private int bestPractiseScore;
    /// <summary>
    /// Counts suspensions in the current run; it picks the finish menu and limits how often
    /// ResumeGame succeeds.
    /// </summary>
    private int suspendedNum;
    private float elapsedTimeSinceStart;
    private int headIndex;
    private int endIndex;
    private int currentNuggetIndex;

    // Runtime Controls
    private bool isGameRunning;
    /// <summary>
    /// Makes the next speed update use the base speed without advancing elapsed time.
    /// </summary>
    private bool isFirstFrameAfterStart;

    // Combo - Fast Forward
    private bool isInFastForwardMode = false;
    private int jumpedNuggetsNum = 0;

    // Combo - Slow
    private bool isInSlowMode = false;
    private float elapsedTimeSinceSlowModeStarts;
    private float slowModeSpeedUpRate;
    private float slowModeBackedUpSpeed;

    private int previousRandomIndexForColor = -1;

    void Start()
    {
        for (int i = 0; i < buttonController.buttons.Length; ++i)
        {
            SpriteRenderer buttonRender = buttonController.buttons[i].GetComponent<SpriteRenderer>();
            buttonRender.sprite = buttonSprites[i];
            buttonRender.color = buttonSpriteColors[i];
        }

        mainCamera = Camera.main;
        // Visible width in world units for an orthographic camera.
        camWidth = mainCamera.aspect * 2 * mainCamera.orthographicSize;
        initialSpeedInUnit = camWidth;
        spriteWidth = nuggetSprites[0].bounds.size.x;
        // Spacing fits five sprites and four gaps into the camera width. Example: width 10 and
        // sprite width 1 give gaps of 1.25, entry at 5.5 and exit at -5.5.
        gapBetweenNuggets = (camWidth - spriteWidth * 5) / 4;
        // Entry lies half a sprite past the right edge, so a nugget there is fully off screen; the
        // exit and the dead zone mirror it on the left.
        visibleEntryX = (camWidth + spriteWidth) / 2;
        visibleExitX = -visibleEntryX;
        deadZoneX = -visibleEntryX;
        endIndex = nuggetNum - 1;
        nuggetEntities = new NuggetEntity[nuggetNum];
        InitialiseNuggetEntities();

        // The best-score getter and setter come from GameController, keyed by this level's index.
        getBestScoreHandler = GameController.instance.levelIndexToGetBestScoreHandler[levelIndex];
        setBestScoreHandler = GameController.instance.levelIndexToSetBestScoreHandler[levelIndex];
    }

    public int GetLevelIndex()
    {
        return levelIndex;
    }

    private void InitialiseNuggetEntities()
    {
        float posX = visibleEntryX;
        for (int i = 0; i < nuggetNum; ++i)
        {
            GameObject nuggetGameObject = Instantiate(nuggetPrefab, new Vector3(posX, nuggetSpawnPositionY, 0), Quaternion.identity);
            nuggetEntities[i] = nuggetGameObject.GetComponent<NuggetEntity>();
            posX += (spriteWidth + gapBetweenNuggets);
        }
    }

    private void ResetNuggetEntities()
    {
        float posX = visibleEntryX;
        for (int i = 0; i < nuggetNum; ++i)
        {
            int randomSpriteIndex = Random.Range(0, nuggetSprites.Length);
            int randomColorIndex = Random.Range(0, buttonSpriteColors.Length);
            // Avoid duplicates
            if (randomColorIndex == previousRandomIndexForColor)
            {
                randomColorIndex = Random.Range(0, buttonSpriteColors.Length);
            }
            previousRandomIndexForColor = randomColorIndex;
            nuggetEntities[i].ChangeSpriteAndColorAndId(nuggetSprites[randomSpriteIndex], buttonSpriteColors[randomColorIndex], buttonSpriteColorIds[randomColorIndex]);

            nuggetEntities[i].SetPositionX(posX);
            posX += (spriteWidth + gapBetweenNuggets);
        }
    }

    public void StartGame()
    {
        // The analytics event is sent only when the level already has a saved best above 0.
        if (getBestScoreHandler() > 0)
        {
            Analytics.CustomEvent("GamePlay", new Dictionary<string, object>
            {
                { "LevelNum", "Level" + levelIndex },
                { "LevelBestScore", getBestScoreHandler() },
                { "PlayMode", GameController.instance.isInPractiseMode ? "Practise" : "Arena" },
                { "OverallXP", GameController.instance.GetXpScore() }
            });
        }
        Reset();
        isGameRunning = true;
    }

    public void Reset()
    {
        clearComboController.Reset();
        jumpComboController.Reset();
        slowComboController.Reset();
        foreach (var nuggetEntity in nuggetEntities)
        {
            nuggetEntity.ResetAnimation();
        }
        buttonController.Reset();
        scoreController.Reset();

        // Captured before the run, so the appraisal compares the final score with the best from
        // before this run, even after SuspendGame has saved a new one.
        bestPractiseScore = getBestScoreHandler();
        if (GameController.instance.isInPractiseMode == false)
        {
            GameController.instance.GetUserBestScoresFromLeaderBoard(levelIndex, bestLeaderBoardScores);
        }

        suspendedNum = 0;
        elapsedTimeSinceStart = 0;
        headIndex = 0;
        endIndex = nuggetNum - 1;
        currentNuggetIndex = 0;
        previousRandomIndexForColor = -1;

        isFirstFrameAfterStart = true;
        isInFastForwardMode = false;
        jumpedNuggetsNum = 0;
        isInSlowMode = false;

        ResetNuggetEntities();
    }

    public bool ResumeGame()
    {
        return ResumeGame(0.3f);
    }

    public bool ResumeGame(float deltaTime)
    {
        // suspendedNum is incremented at the end of each SuspendGame. Resuming therefore works
        // after the first and second suspensions (values 1 and 2) and is refused after the third.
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
        // The slow-mode ramp in Update builds on the nuggets' current velocity, which SuspendGame
        // set to zero, so the backed-up speed is restored first. Outside slow mode, the
        // acceleration step sets speed on the next frame.
        if (isInSlowMode)
        {
            ChangeNuggetsSpeed(new Vector2(slowModeBackedUpSpeed, 0));
        }
        isGameRunning = true;
        // Every unsolved nugget still on screen is solved and scored on resume.
        ClearVisibleNuggetsOnScreen();
    }

    private void SuspendGame()
    {
        int currentScore = scoreController.GetCurrentScore();
        // The best score is saved at every suspension, not only at the final game over.
        if (currentScore > getBestScoreHandler())
        {
            setBestScoreHandler(currentScore);
        }
            
        isGameRunning = false;
        ChangeNuggetsSpeed(Vector2.zero);
        buttonController.Reset();

        // From the third suspension on, both the resume-with-XP and game-over menus show. The
        // second suspension in arena mode offers an ad resume; every other case shows the XP
        // resume menu.
        if (suspendedNum > 1)
        {
            finishMenuController.ShowResumeXpMenu();
            finishMenuController.ShowGameOverMenu();
        }
        else if (GameController.instance.isInPractiseMode == false && suspendedNum == 1)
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

        suspendedNum++;
    }

    private void ChangeNuggetsAnimationSpeed(float speed)
    {
        for (int i = 0; i < nuggetEntities.Length; ++i)
        {
            nuggetEntities[i].SetAnimationSpeed(speed);
        }
    }

    private void ChangeNuggetsSpeed(Vector2 velocity)
    {
        for (int i = 0; i < nuggetEntities.Length; ++i)
        {
            nuggetEntities[i].ChangeVelocity(velocity);
        }
    }

    private bool CheckIfHeadNuggetIsVisibleOnScreen()
    {
        return nuggetEntities[headIndex].GetPositionX() > visibleExitX;
    }

    private bool CheckIfTheCurrentUnsolvedNeggetIsVisibleOnScreen()
    {
        float posX = nuggetEntities[currentNuggetIndex].GetPositionX();
        return posX < visibleEntryX && posX > visibleExitX;
    }

    private bool CheckIfUnsolvedNuggetPassDeadZone()
    {
        return nuggetEntities[currentNuggetIndex].GetPositionX() <= deadZoneX;
    }

    private void IncrementHeadAndEndIndex()
    {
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

    private float CalculateRealElapsedTime(int fastForwardedNuggets)
    {
        // Inverts the speed law used in Update. With base speed c and growth k, speed is c(1 +
        // kt), so distance is x = ct + ckt²/2; this returns the positive root for t.
        float c = initialSpeedInUnit * initialSpeedMultiplier;
        // x is the distance the row would have scrolled for the given count: one spacing per
        // nugget, less three spacings, plus one camera width.
        float x = (fastForwardedNuggets - 3) * (spriteWidth + gapBetweenNuggets) + camWidth;
        float t = (Mathf.Sqrt(4 * c * c + 8 * c * speedUpMultiplier * x) - 2 * c) / (2 * c * speedUpMultiplier);
        return t;
    }

    private void MoveHeadNuggetToTheEnd()
    {
        float tailPosX = nuggetEntities[endIndex].GetPositionX();
        // Keeps spacing uniform by placing the recycled nugget one sprite plus gap after the
        // current tail.
        float posX = tailPosX + spriteWidth + gapBetweenNuggets;
        nuggetEntities[headIndex].Reposition(new Vector2(posX, nuggetSpawnPositionY));

        int randomSpriteIndex = Random.Range(0, nuggetSprites.Length);
        int randomColorIndex = Random.Range(0, buttonSpriteColors.Length);
        if (randomColorIndex == previousRandomIndexForColor)
        {
            randomColorIndex = Random.Range(0, buttonSpriteColors.Length);
        }
        previousRandomIndexForColor = randomColorIndex;
        nuggetEntities[headIndex].ChangeSpriteAndColorAndId(nuggetSprites[randomSpriteIndex], buttonSpriteColors[randomColorIndex], buttonSpriteColorIds[randomColorIndex]);

        nuggetEntities[headIndex].ResetAnimation();
        // The recycled nugget becomes the new tail, and the next nugget becomes the new head.
        IncrementHeadAndEndIndex();
    }

    private void ClearPassMiddleNuggetsInFastForwardMode()
    {
        AudioController.instance.PlayInGameButtonTappedClip();
        // Solves, in order, unsolved nuggets that have reached the screen centre at x 0, until
        // jumpNum nuggets have been jumped in this combo.
        while (jumpedNuggetsNum < jumpComboController.jumpNum && nuggetEntities[currentNuggetIndex].GetPositionX() <= 0)
        {
            nuggetEntities[currentNuggetIndex].StartSolvedAnimation();
            scoreController.IncrementScore();
            jumpedNuggetsNum++;
            IncrementCurrentNuggetIndex();
        }
        if (jumpedNuggetsNum >= jumpComboController.jumpNum)
        {
            isInFastForwardMode = false;
            ChangeNuggetsAnimationSpeed(1);
            // Elapsed time is recomputed from the score, so normal acceleration resumes at the
            // speed a run with that score would have reached.
            elapsedTimeSinceStart = CalculateRealElapsedTime(scoreController.GetCurrentScore());
        }
    }

    void FixedUpdate()
    {
        // An optimisation to solve hyperactive movement.
        if (isInFastForwardMode)
        {
            ClearPassMiddleNuggetsInFastForwardMode();
            // Advance nuggets
            while (!CheckIfHeadNuggetIsVisibleOnScreen() && headIndex != currentNuggetIndex)
            {
                MoveHeadNuggetToTheEnd();
            }
        }
    }

    void Update()
    {
        if (isGameRunning)
        {
            if (isInFastForwardMode)
            {
                ClearPassMiddleNuggetsInFastForwardMode();
            }
            if (isInSlowMode)
            {
                elapsedTimeSinceSlowModeStarts += Time.deltaTime;
                if (elapsedTimeSinceSlowModeStarts < slowComboController.slowEffectiveTime)
                {
                    // All nuggets share one velocity, so nugget 0 stands for the whole row.
                    Vector2 velocity = nuggetEntities[0].GetVelocity();
                    velocity.x += Time.deltaTime * slowModeSpeedUpRate;
                    ChangeNuggetsSpeed(velocity);
                    slowModeBackedUpSpeed = velocity.x;
                }
                else
                {
                    // Once slow mode ends, the acceleration step below sets the speed on this same
                    // frame.
                    isInSlowMode = false;
                }
            }
            if (CheckIfUnsolvedNuggetPassDeadZone())
            {
                // The missed nugget is skipped before suspending, so a resume does not start on
                // it.
                IncrementCurrentNuggetIndex();
                SuspendGame();
                return;
            }
            // Advance nuggets
            while (!CheckIfHeadNuggetIsVisibleOnScreen())
            {
                // Several nuggets may be recycled in one frame if all of them have left the
                // screen.
                MoveHeadNuggetToTheEnd();
            }
            
            if (isInFastForwardMode)
            {
                // Input is ignored during fast-forward, and speed stays at the jump speed until
                // ClearPassMiddleNuggetsInFastForwardMode ends it.
                return;
            }

            int buttonPosCode = buttonController.FindPosCodeForTouchedButtons();
            switch (buttonPosCode)
            {
                case ButtonController.POS_CODE_LEFT:
                case ButtonController.POS_CODE_UP:
                case ButtonController.POS_CODE_RIGHT:
                case ButtonController.POS_CODE_DOWN:
                case ButtonController.POS_CODE_MID:
                    {
                        // A single-button code is matched by colour id against the current
                        // unsolved nugget; any mismatch suspends the game.
                        buttonController.PlayTappedAnimation(buttonPosCode);
                        // Solve a puzzle .
                        if (buttonSpriteColorIds[buttonPosCode - 1] == nuggetEntities[currentNuggetIndex].GetId())
                        {
                            nuggetEntities[currentNuggetIndex].StartSolvedAnimation();
                            scoreController.IncrementScore();
                            IncrementCurrentNuggetIndex();
                            AudioController.instance.PlayInGameButtonTappedClip();
                        }
                        // Fail to solve the puzzle
                        else
                        {
                            SuspendGame();
                            return;
                        }
                    }
                    break;
                case ButtonController.POS_CODE_SLOW_DOWN:
                case ButtonController.POS_CODE_SLOW_DOWN_2:
                    {
                        if (slowComboController.IsComboReady())
                        {
                            AudioController.instance.PlayInGameComboSlowClip();
                            isInSlowMode = true;
                            elapsedTimeSinceSlowModeStarts = 0;
                            float originalSpeed = nuggetEntities[0].GetVelocity().x;
                            // Speeds are negative, so the rate is negative and adds leftward speed
                            // back over time. Example: speed -10, multiplier 0.5 and effective
                            // time 2 give -5 now, a rate of -2.5 per second, and -10 again after 2
                            // seconds.
                            slowModeSpeedUpRate = (originalSpeed * slowComboController.slowDownMultiplier) / slowComboController.slowEffectiveTime;
                            Vector2 changedVelocity = new Vector2(originalSpeed * (1 - slowComboController.slowDownMultiplier), 0);
                            ChangeNuggetsSpeed(changedVelocity);
                            slowComboController.LaunchComboCoolDownAnimation();
                        }
                    }
                    break;
                case ButtonController.POS_CODE_CLEAR:
                case ButtonController.POS_CODE_CLEAR_2:
                    if (clearComboController.IsComboReady())
                    {
                        ClearVisibleNuggetsOnScreen();
                        clearComboController.LaunchComboCoolDownAnimation();
                    }
                    break;
                case ButtonController.POS_CODE_JUMP:
                case ButtonController.POS_CODE_JUMP_2:
                    // Jump is refused during slow mode, and the return also skips this frame's
                    // acceleration step.
                    if (isInSlowMode)
                    {
                        return;
                    }
                    if (jumpComboController.IsComboReady())
                    {
                        isInFastForwardMode = true;
                        // Cleared so that after fast-forward the next speed comes from the
                        // recomputed elapsed time rather than the base speed.
                        isFirstFrameAfterStart = false;

                        float acceleratedSpeed = jumpComboController.fastForwardMultiplier * initialSpeedInUnit * initialSpeedMultiplier;
                        ChangeNuggetsSpeed(new Vector2(-acceleratedSpeed, 0));
                        ChangeNuggetsAnimationSpeed(jumpComboController.fastForwardNuggetAnimationMultiplier);

                        jumpComboController.LaunchComboCoolDownAnimation();
                        // Returning skips the acceleration step, which would otherwise overwrite
                        // the jump speed.
                        return;
                    }
                    break;
                default:
                    break;
            }
            // Accelerate if needed
            if (!isInSlowMode)
            {
                float ds = 0;
                if (isFirstFrameAfterStart)
                {
                    ds = -(initialSpeedInUnit * initialSpeedMultiplier);
                    isFirstFrameAfterStart = false;
                }
                else
                {
                    elapsedTimeSinceStart += Time.deltaTime;
                    ds = -(initialSpeedInUnit * initialSpeedMultiplier * (1 + speedUpMultiplier * elapsedTimeSinceStart));
                }
                // Speeds are negative, so Max caps the magnitude at highestSpeedCappingPercent of
                // the camera width per second. Example: width 10 and 0.8 cap the speed at -8.
                ds = Mathf.Max(ds, -camWidth * highestSpeedCappingPercent);
                ChangeNuggetsSpeed(new Vector2(ds, 0));
            }
        }
    }

    private void ClearVisibleNuggetsOnScreen()
    {
        AudioController.instance.PlayInGameComboClearClip();
        // Solves consecutive unsolved nuggets while each is on screen. The first one off screen
        // ends the sweep with a camera shake, and the loop bound limits it to one pass over the
        // ring.
        for (int i = 0; i < nuggetNum; ++i)
        {
            if (CheckIfTheCurrentUnsolvedNeggetIsVisibleOnScreen())
            {
                nuggetEntities[currentNuggetIndex].StartSolvedAnimation();
                scoreController.IncrementScore();
                IncrementCurrentNuggetIndex();
            }
            else
            {
                Animator animator = mainCamera.GetComponent<Animator>();
                animator.SetTrigger("Shake");
                break;
            }
        }
    }
}
