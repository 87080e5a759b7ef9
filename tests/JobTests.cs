/*
 * Plays each job of the game end to end through Play and the scene helpers: solving and missing
 * nuggets, paid combos, the resume, game-over and arena menus, ads and saved bests. Every test
 * starts with Play.Start, which writes XP and unlock flags into PlayerPrefs before the first
 * frame, then moves time with Wait or Step and acts by Tap and Swipe. Results are read from shown
 * names, score text, GameController.instance and Host.Asked, where scenes, sounds, ads and
 * leaderboard posts are recorded.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// One test for each job of the game, played from the example's scene.
public class JobTests
{
    [Fact]
    public void ColorChangeLevelSolvesSpeedsUpSuspendsAndSavesBest()
    {
        var scene = Play.Start("color", true);
        scene.Wait(1);
        var nugget = Object.FindObjectsOfType<NuggetEntity>()[0];
        // Nuggets travel toward negative x (the dead-zone rule waits for x to fall below -2.8), so
        // a later velocity.x below this value means a faster nugget.
        var speed = nugget.GetVelocity().x;
        Play.Solve(scene);
        Assert.Equal("1", scene.Score());
        scene.Wait(2);
        Assert.True(nugget.GetVelocity().x < speed);
        // Play.Miss taps the button one past the front nugget's id, never its own, which suspends
        // the level.
        Play.Miss(scene);
        Assert.True(Play.Shows(scene, "ResumeMenu"));
        Assert.Equal(1, GameController.instance.levelIndexToGetBestScoreHandler[0]());
    }

    [Fact]
    public void CombosJumpClearAndSlowPayingXP()
    {
        var scene = Play.Start("color", true, 100, "ComboJumpUnlocked", "ComboClearUnlocked", "ComboSlowUnlocked");
        scene.Wait(1);
        // Right, Mid, Left gives the jump code, as RuleTests shows; the jump costs 50 of the 100
        // XP.
        scene.Swipe("Right", "Mid", "Left");
        scene.Wait(4);
        Assert.True(int.Parse(scene.Score()) >= 30);
        Assert.Equal(50, GameController.instance.GetXpScore());
        scene.Wait(3);
        var score = int.Parse(scene.Score());
        scene.Swipe("Left", "Mid", "Right");
        Assert.True(int.Parse(scene.Score()) > score);
        Assert.Equal(30, GameController.instance.GetXpScore());
        var nugget = Object.FindObjectsOfType<NuggetEntity>()[0];
        var speed = nugget.GetVelocity().x;
        scene.Swipe("Up", "Mid", "Down");
        // Both values are negative, so staying above 0.6 times the old one means the slow combo
        // cut the speed below 60%: from -5 the new value must exceed -3. It costs 10 XP, 30 down
        // to 20.
        Assert.True(nugget.GetVelocity().x > speed * 0.6f);
        Assert.Equal(20, GameController.instance.GetXpScore());
    }

    [Fact]
    public void FixedTimeLevelSlidesTheRowRunsTheBarAndSuspends()
    {
        var scene = Play.Start("fixed", true);
        scene.Wait(1);
        var front = Object.FindObjectsOfType<NuggetEntity>()[1];
        var x = front.GetPositionX();
        Play.Solve(scene);
        scene.Wait(0.5f);
        Assert.Equal("1", scene.Score());
        Assert.True(front.GetPositionX() < x - 1);
        Assert.True(scene.progressController.bar.transform.localPosition.x < 0);
        Play.Miss(scene);
        Assert.True(Play.Shows(scene, "ResumeMenu"));
    }

    [Fact]
    public void ResumeMenuPaysXPThenWatchesAnAdInTheArena()
    {
        var scene = Play.Start("color", false, 60);
        // Made ready first, so Show hands Finished to the callback; otherwise it answers Failed.
        Advertisement.SetReady("resume", ShowResult.Finished);
        scene.Tap("Start3");
        scene.Wait(1);
        Play.Miss(scene);
        scene.Wait(0.1f);
        scene.Tap("YesXp");
        Assert.False(Play.Shows(scene, "FinishMenu"));
        // Resuming with XP costs 50: 60 down to 10.
        Assert.Equal(10, GameController.instance.GetXpScore());
        scene.Wait(0.5f);
        Play.Miss(scene);
        scene.Wait(0.1f);
        Assert.True(Play.Shows(scene, "YesAd"));
        scene.Tap("YesAd");
        scene.Wait(0.5f);
        Assert.Contains("ad resume: Finished", Host.Asked);
        Assert.False(Play.Shows(scene, "FinishMenu"));
    }

    [Fact]
    public void GameOverScreenAppraisesAndShowsTheXPEarned()
    {
        var scene = Play.Start("color", true);
        scene.Wait(1);
        Play.Solve(scene);
        Play.Solve(scene);
        Play.GameOver(scene);
        Assert.True(Play.Shows(scene, "GameOverMenu"));
        Assert.Equal("image0", scene.objects["ImagePlate"].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("text0", scene.objects["TextPlate"].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("2", scene.XPShown());
        Assert.Contains("sound NewBest", Host.Asked);
    }

    [Fact]
    public void GameOverMenuDoublesXPByAdPlaysAgainAndGoesHome()
    {
        var scene = Play.Start("color", true);
        Advertisement.SetReady("practiseDoubleXP", ShowResult.Finished);
        scene.Wait(1);
        Play.Solve(scene);
        Play.GameOver(scene);
        // The ready ad doubles the single solve's XP to 2, which PlayAgain keeps while resetting
        // the score.
        scene.Tap("WatchAd");
        scene.Wait(1);
        Assert.Equal("2", scene.XPShown());
        scene.Tap("PlayAgain");
        Assert.Equal(2, GameController.instance.GetXpScore());
        Assert.Equal("0", scene.Score());
        scene.Wait(1);
        Play.Solve(scene);
        Play.GameOver(scene);
        scene.Tap("Home");
        Assert.Contains("scene Main", Host.Asked);
        Assert.Equal(3, GameController.instance.GetXpScore());
    }

    [Fact]
    public void ArenaMenuStartsTrialsPostsScoresAndRefillsByAd()
    {
        var scene = Play.Start("color", false);
        Assert.True(Play.Shows(scene, "WelcomeText"));
        // Each game spends a trial, so the offered start button counts down Start3, Start2,
        // Start1; the Step after ArenaReturn gives the menu a frame before the next tap.
        foreach (var start in new[] { "Start3", "Start2", "Start1" })
        {
            scene.Tap(start);
            scene.Wait(1);
            Play.Solve(scene);
            Play.GameOver(scene);
            scene.Tap("ArenaReturn");
            scene.Step();
        }
        Assert.Contains("score 1 to ColorChangeBoard", Host.Asked);
        Assert.Equal(3, GameController.instance.GetXpScore());
        Assert.True(Play.Shows(scene, "ScoreAndRankPanel"));
        // The refill ad loads only after the menu showed its button.
        Assert.True(Play.Shows(scene, "ArenaWatchAd(faded)"));
        // The Step after readying lets the menu notice the ad before ArenaWatchAd is tapped.
        Advertisement.SetReady("arenaRefill", ShowResult.Finished);
        scene.Step();
        scene.Tap("ArenaWatchAd");
        scene.Wait(0.5f);
        Assert.Equal(3, GameController.instance.GetArenaTrialNum());
        Assert.True(Play.Shows(scene, "Start3"));
        scene.Tap("ArenaHome");
        Assert.Contains("scene Main", Host.Asked);
    }
}
