/*
 * Checks the rules under the jobs one by one: button codes from touch frames, refused combos,
 * appraisal plates, saved state, and when a level suspends, ends or refuses a resume. Touches are
 * placed by converting a named object's world position to screen pixels, and most checks call the
 * controllers directly after Play.Start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
    static Touch At(Scene scene, string name, TouchPhase phase, int finger = 0)
    {
        // WorldToScreenPoint inverts ScreenToWorldPoint, so a cast from this touch lands back on
        // the object's centre: with the camera at the origin, size 5 and a 1080 by 1920 screen,
        // world (1, 0) becomes pixel (732, 960).
        return new Touch { fingerId = finger, position = Camera.main.WorldToScreenPoint(scene.objects[name].transform.position), phase = phase };
    }

    // The arena menu is up, so nothing but the test asks the buttons for their code.
    static int Code(Scene scene, params Touch[] frames)
    {
        var buttons = scene.objects["Buttons"].GetComponent<ButtonController>();
        int code = 0;
        foreach (var touch in frames)
        {
            // Each touch is one frame; the code read after the final frame is returned, and 0 if
            // no frames are given.
            scene.Step(touch);
            code = buttons.FindPosCodeForTouchedButtons();
        }
        return code;
    }

    [Fact]
    public void ButtonCodesOfTapsSwipesAndALostFinger()
    {
        var scene = Play.Start("color", false);
        Assert.Equal(ButtonController.POS_CODE_DOWN, Code(scene, At(scene, "Down", TouchPhase.Began), At(scene, "Down", TouchPhase.Ended)));
        Assert.Equal(ButtonController.POS_CODE_SLOW_DOWN_2, Code(scene, At(scene, "Up", TouchPhase.Began), At(scene, "Down", TouchPhase.Moved),
            At(scene, "Down", TouchPhase.Moved), At(scene, "Down", TouchPhase.Ended)));
        Assert.Equal(ButtonController.POS_CODE_JUMP, Code(scene, At(scene, "Right", TouchPhase.Began), At(scene, "Mid", TouchPhase.Moved),
            At(scene, "Mid", TouchPhase.Moved), At(scene, "Left", TouchPhase.Moved), At(scene, "Left", TouchPhase.Moved), At(scene, "Left", TouchPhase.Ended)));
        // Finger 0 never ends and finger 1 appears elsewhere, yet the result is still Up's code,
        // the button the lost finger began on.
        Assert.Equal(ButtonController.POS_CODE_UP, Code(scene, At(scene, "Up", TouchPhase.Began), At(scene, "Mid", TouchPhase.Stationary, 1)));
    }

    [Fact]
    public void CombosNeedUnlockingXPAndCoolingDown()
    {
        // Without the unlock flag 100 XP is not enough: the clear combo is never shown and the
        // swipe scores nothing.
        var locked = Play.Start("color", true, 100);
        locked.Wait(6);
        Assert.False(Play.Shows(locked, "ClearCombo"));
        locked.Swipe("Left", "Mid", "Right");
        Assert.Equal("0", locked.Score());

        var poor = Play.Start("color", true, 10, "ComboClearUnlocked");
        poor.Wait(6);
        poor.Swipe("Left", "Mid", "Right");
        Assert.Equal("0", poor.Score());
        Assert.Equal(10, GameController.instance.GetXpScore());

        // Unlocked with 100 XP the first clear costs 20; repeating it three seconds later leaves
        // score and XP unchanged, at 80.
        var hot = Play.Start("color", true, 100, "ComboClearUnlocked");
        hot.Wait(6);
        hot.Swipe("Left", "Mid", "Right");
        var score = hot.Score();
        hot.Wait(3);
        hot.Swipe("Left", "Mid", "Right");
        Assert.Equal(score, hot.Score());
        Assert.Equal(80, GameController.instance.GetXpScore());
    }

    [Fact]
    public void AppraisalBranches()
    {
        var scene = Play.Start("color", true);
        var appraisal = scene.objects["Appraisal"].GetComponent<AppraisalController>();
        scene.objects["FinishMenu"].SetActive(true);
        string Shown() => scene.objects["ImagePlate"].GetComponent<SpriteRenderer>().sprite.name + " " + scene.objects["TextPlate"].GetComponent<SpriteRenderer>().sprite.name;

        // Traced pairs: (5, 50) gives image0 text0 and (60, 50) gives image6 text12; (10, 100)
        // hides the banner and may show any of three pairs.
        appraisal.SetContent(5, 50);
        Assert.Equal("image0 text0", Shown());
        appraisal.SetContent(60, 50);
        Assert.Equal("image6 text12", Shown());
        appraisal.SetContent(80, 100);
        Assert.Equal("image5", Shown().Split(' ')[0]);
        appraisal.SetContent(10, 100);
        Assert.False(scene.objects["Banner"].activeSelf);
        Assert.Contains(Shown(), new[] { "image0 text0", "image1 text1", "image2 text2" });
        // With three board values and index 0, 30 against {10, 20, 40} gives text14, 50 gives
        // text15, and 15 against {10, -1, -1} gives text13.
        appraisal.SetContent(30, new[] { 10, 20, 40 }, 0);
        Assert.Equal("image6 text14", Shown());
        appraisal.SetContent(50, new[] { 10, 20, 40 }, 0);
        Assert.Equal("image6 text15", Shown());
        appraisal.SetContent(15, new[] { 10, -1, -1 }, 0);
        Assert.Equal("image6 text13", Shown());
    }

    [Fact]
    public void SavedStateKeepsBestScoresPerLevelTrialsAndLeaderboardBests()
    {
        var scene = Play.Start("color", false);
        var game = GameController.instance;
        game.levelIndexToSetBestScoreHandler[1](7);
        Assert.Equal(0, game.levelIndexToGetBestScoreHandler[0]());
        Assert.Equal(7, game.levelIndexToGetBestScoreHandler[1]());
        game.DecrementArenaTrialNum(0);
        Assert.Equal(2, game.GetArenaTrialNum());
        Assert.False(game.IsFirstPlayInArena(0));
        Assert.True(game.IsFirstPlayInArena(1));
        game.RefillArenaTrialNum();
        Assert.Equal(3, game.GetArenaTrialNum());
        // Scores 12 then 9 give 12 for all three time scopes, since LoadScores takes the maximum
        // since each scope's start; a board with no score fills every slot with -1.
        game.PostToLeaderBoard(0, 12);
        game.PostToLeaderBoard(0, 9);
        var scores = new int[3];
        game.GetUserBestScoresFromLeaderBoard(0, scores);
        Assert.Equal(new[] { 12, 12, 12 }, scores);
        game.GetUserBestScoresFromLeaderBoard(1, scores);
        Assert.Equal(new[] { -1, -1, -1 }, scores);
    }

    [Fact]
    public void ColorChangeFrontNuggetReachingTheDeadZoneSuspends()
    {
        var scene = Play.Start("color", true);
        var front = Object.FindObjectsOfType<NuggetEntity>()[0];
        scene.Wait(0.5f);
        while (front.GetPositionX() > -2.8f) scene.Step();
        // Reaching x -2.8 does not suspend at once; the resume menu only appears within the
        // following second.
        Assert.False(Play.Shows(scene, "ResumeMenu"));
        scene.Wait(1);
        Assert.True(Play.Shows(scene, "ResumeMenu"));
    }

    [Fact]
    public void FixedTimeUpEndsTheGame()
    {
        var scene = Play.Start("fixed", true, 100);
        scene.Wait(29);
        Assert.False(Play.Shows(scene, "FinishMenu"));
        scene.Wait(2);
        Assert.True(Play.Shows(scene, "GameOverMenu"));
    }

    [Fact]
    public void AtMostTwoResumes()
    {
        // 200 XP pays for two resumes at 50 each, leaving 100; the third miss goes straight to
        // game over and ResumeGame refuses.
        var scene = Play.Start("fixed", true, 200);
        scene.Wait(1);
        for (int i = 0; i < 2; ++i)
        {
            Play.Miss(scene);
            scene.Wait(0.1f);
            Assert.True(Play.Shows(scene, "ResumeMenu"));
            scene.Tap("YesXp");
            scene.Wait(0.5f);
        }
        Play.Miss(scene);
        Assert.True(Play.Shows(scene, "GameOverMenu"));
        Assert.False(scene.objects["Level"].GetComponent<ILevelController>().ResumeGame());
        Assert.Equal(100, GameController.instance.GetXpScore());
    }
}
