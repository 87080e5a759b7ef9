/*
 * Keeps the player's lasting state in PlayerPrefs and reports scores to the platform's Social API,
 * reached through the static instance set in Awake. XP, combo unlocks, the first-play flag, arena
 * trials and per-level best practise scores each live under their own key, and defaults apply when
 * a key was never written. Level indices are positions in leaderBoardIds, used both for the
 * best-score handlers and for the leaderboard ids.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameController : MonoBehaviour
{
    public static GameController instance;

    public bool isInPractiseMode;
    public string[] leaderBoardIds;

    public delegate int GetBestScoreHandler();
    public delegate void SetBestScoreHandler(int score);
    public GetBestScoreHandler[] levelIndexToGetBestScoreHandler;
    public SetBestScoreHandler[] levelIndexToSetBestScoreHandler;

    private const int arenaTrialNumMax = 3;

    void Awake()
    {
        instance = this;
        // There is one get handler and one set handler per board id, so levelIndex 1 reads and
        // writes BestPractiseScore1.
        levelIndexToGetBestScoreHandler = new GetBestScoreHandler[leaderBoardIds.Length];
        levelIndexToSetBestScoreHandler = new SetBestScoreHandler[leaderBoardIds.Length];
        for (int i = 0; i < leaderBoardIds.Length; i++)
        {
            // key is declared inside the loop, so each lambda captures its own string. Capturing i
            // instead would leave every handler using the final count.
            string key = "BestPractiseScore" + i;
            levelIndexToGetBestScoreHandler[i] = () => PlayerPrefs.GetInt(key);
            levelIndexToSetBestScoreHandler[i] = score => PlayerPrefs.SetInt(key, score);
        }
    }

    private static bool GetFlag(string key, bool defaultValue = false)
    {
        // Flags are stored as 1 or 0, and any other stored value reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public int GetXpScore()
    {
        return PlayerPrefs.GetInt("XpScore");
    }

    public void AddXpScore(int xp)
    {
        // Reads and then writes, so the total shifts by xp; SubXpScore passes a negative xp to
        // lower it.
        PlayerPrefs.SetInt("XpScore", GetXpScore() + xp);
    }

    public void SubXpScore(int xp)
    {
        AddXpScore(-xp);
    }

    public bool IsComboJumpUnlocked()
    {
        return GetFlag("ComboJumpUnlocked");
    }

    public int GetComboJumpLevelNum()
    {
        return PlayerPrefs.GetInt("ComboJumpLevelNum", 1);
    }

    public bool IsComboClearUnlocked()
    {
        return GetFlag("ComboClearUnlocked");
    }

    public bool IsComboSlowUnlocked()
    {
        return GetFlag("ComboSlowUnlocked");
    }

    public bool IsAnyComboUnlocked()
    {
        return IsComboJumpUnlocked() || IsComboClearUnlocked() || IsComboSlowUnlocked();
    }

    public bool IsFirstPlay()
    {
        return GetFlag("IsFirstPlay", true);
    }

    public void SetIsFirstPlay(bool value)
    {
        PlayerPrefs.SetInt("IsFirstPlay", value ? 1 : 0);
    }

    public int GetArenaTrialNum()
    {
        // A player who has never used a trial starts with the maximum of 3.
        return PlayerPrefs.GetInt("ArenaTrialNum", arenaTrialNumMax);
    }

    public void DecrementArenaTrialNum(int levelIndex)
    {
        PlayerPrefs.SetInt("ArenaTrialNum", GetArenaTrialNum() - 1);
        // Also marks the level as played in the arena, so IsFirstPlayInArena is false for it from
        // then on.
        PlayerPrefs.SetInt("PlayedInArena" + levelIndex, 1);
    }

    public void RefillArenaTrialNum()
    {
        PlayerPrefs.SetInt("ArenaTrialNum", arenaTrialNumMax);
    }

    public bool IsFirstPlayInArena(int levelIndex)
    {
        return !GetFlag("PlayedInArena" + levelIndex);
    }

    public void PostToLeaderBoard(int levelIndex, int score)
    {
        // The result of the report is ignored.
        Social.ReportScore(score, leaderBoardIds[levelIndex], success => { });
    }

    // scores[(int)timeScope]: the player's best in that time scope, -1 when none.
    public void GetUserBestScoresFromLeaderBoard(int levelIndex, int[] scores)
    {
        foreach (TimeScope timeScope in Enum.GetValues(typeof(TimeScope)))
        {
            ILeaderboard leaderboard = Social.CreateLeaderboard();
            leaderboard.id = leaderBoardIds[levelIndex];
            leaderboard.timeScope = timeScope;
            // LoadScores answers later, so the slots fill in after this method returns, each from
            // its own callback.
            leaderboard.LoadScores(success =>
            {
                scores[(int)timeScope] = leaderboard.localUserScore == null ? -1 : (int)leaderboard.localUserScore.value;
            });
        }
    }
}
