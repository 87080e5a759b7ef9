using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the example's level scene as a player would.
public static class Play
{
    public static readonly string[] Buttons = { "Left", "Up", "Right", "Down", "Mid" };

    // The scene with the saved state (and ads) the test sets before it loads.
    public static Scene Start(string level, bool practise, int xp = 0, params string[] unlocked)
    {
        var scene = Scene.Build(level, practise);
        PlayerPrefs.SetInt("XpScore", xp);
        foreach (var key in unlocked) PlayerPrefs.SetInt(key, 1);
        scene.Step();
        return scene;
    }

    public static int FrontId()
    {
        // The front nugget is the unsolved one with the lowest x. Its id indexes Buttons.
        return Object.FindObjectsOfType<NuggetEntity>().Where(n => n.GetComponent<Animator>().triggers.LastOrDefault() != "Solved")
            .OrderBy(n => n.GetPositionX()).First().GetId();
    }

    public static void Solve(Scene scene) { Assert.Null(scene.Tap(Buttons[FrontId()])); }

    /// <summary>
    /// The next button, wrapping past Mid, is never the right one.
    /// </summary>
    public static void Miss(Scene scene) { Assert.Null(scene.Tap(Buttons[(FrontId() + 1) % 5])); }

    public static bool Shows(Scene scene, string name) { return scene.ShownNames().Contains(name); }

    // Misses, says no to resuming and lets the game-over menu start.
    public static void GameOver(Scene scene)
    {
        Miss(scene);
        scene.Wait(0.1f);
        Assert.Null(scene.Tap("No"));
        scene.Wait(0.1f);
    }
}
