/*
 * Builds the whole level scene in code, wires every controller together, and then drives it as a
 * player would. Make creates the objects in dependency order and records each one by name in
 * objects. Tap, Swipe and Wait become touch frames passed to Host.Step, while Check and Shown
 * decide what a touch may reach. Print reads back the score, nuggets, XP, visible names and the
 * requests Host collected since the last printout. The other members need the objects Make
 * registers, so Build comes first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The level scene as the Unity scene would hold it, built in code, and the engine's part:
// frames of 1/60 s, touches on named objects, and what the screen shows.
public class Scene
{
    /// <summary>
    /// Every Step advances time by this amount, so Wait converts seconds into a count of frames.
    /// </summary>
    public const float Frame = 1f / 60;
    static readonly string[] colourNames = { "red", "green", "blue", "yellow", "purple" };
    static readonly string[] fruitNames = { "apple", "pear", "plum", "fig", "kiwi" };

    /// <summary>
    /// Every object Add creates, keyed by its name. A second object with the same name replaces the
    /// first here, and lookups by name reach only the latest one.
    /// </summary>
    public Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Display names for nugget and button ids, indexed by id: colours for the colour level and
    /// fruits for the fixed level.
    /// </summary>
    public string[] idNames;
    /// <summary>
    /// Its triggers list tells Shown which finish-menu panel has slid in.
    /// </summary>
    public Animator finishMenuAnimator;
    /// <summary>
    /// Set only in the fixed level; Print adds the time bar only when this is not null.
    /// </summary>
    public ProgressController progressController;

    public static Scene Build(string level, bool practise)
    {
        Host.Reset();
        var scene = new Scene();
        scene.Make(level, practise);
        return scene;
    }

    GameObject Add(string name, float x = 0, float y = 0, GameObject parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (tag != null) go.tag = tag;
        go.transform.position = new Vector3(x, y, 0);
        if (parent != null) go.transform.parent = parent.transform;
        objects[name] = go;
        return go;
    }

    GameObject AddButton(string name, float x, float y, GameObject parent, string tag)
    {
        var go = Add(name, x, y, parent, tag);
        // Collider and sprite are the same 1.2 by 1.2 square, and the sprite carries the button's
        // own name.
        go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
        go.AddComponent<SpriteRenderer>().sprite = new Sprite(name, new Vector2(1.2f, 1.2f));
        return go;
    }

    DigitController[] AddDigits(string name, int count, GameObject parent)
    {
        // Ten sprites named 0 to 9, shared by every digit of this group.
        var sprites = Enumerable.Range(0, 10).Select(i => new Sprite(i.ToString(), new Vector2(0.4f, 0.6f))).ToArray();
        var digits = new DigitController[count];
        for (int i = 0; i < count; ++i)
        {
            // Digit i sits 0.4 further left than digit i-1 and is named with its index, so
            // ScoreDigit0 is the units.
            var go = Add(name + i, -0.4f * i, 0, parent);
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = sprites[0];
            // Only the units digit starts visible, matching ShowNumber, which always keeps digit 0
            // visible.
            renderer.enabled = i == 0;
            go.AddComponent<Animator>();
            digits[i] = go.AddComponent<DigitController>();
            digits[i].sprites = sprites;
        }
        return digits;
    }

    /// <summary>
    /// 4410 samples at 44100 Hz make each clip one tenth of a second long, so an onFinished action
    /// passed to AudioController runs six frames later.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

    static Sprite[] Sprites(string prefix, int count, float size = 1f)
    {
        return Enumerable.Range(0, count).Select(i => new Sprite(prefix + i, new Vector2(size, size))).ToArray();
    }

    void Make(string level, bool practise)
    {
        var game = Add("GameController").AddComponent<GameController>();
        game.isInPractiseMode = practise;
        // Two board ids give GameController two level indices, 0 for the colour level and 1 for
        // the fixed level, matching the levelIndex values set below.
        game.leaderBoardIds = new[] { "ColorChangeBoard", "FixedTimeBoard" };
        // The AudioSource shares the object with AudioController, which fetches it from its own
        // object in Awake.
        Add("AudioController").AddComponent<AudioSource>();
        var audio = objects["AudioController"].AddComponent<AudioController>();
        audio.buttonClickedClip = Clip("ButtonClicked");
        audio.buttonTappedClip = Clip("ButtonTapped");
        audio.buttonUninteractableClip = Clip("ButtonUninteractable");
        audio.resumeMenuPopUpClip = Clip("ResumeMenuPopUp");
        audio.inGameButtonTappedClip = Clip("InGameButtonTapped");
        audio.inGameComboSlowClip = Clip("ComboSlow");
        audio.inGameComboClearClip = Clip("ComboClear");
        audio.xpDoubleClip = Clip("XPDouble");
        audio.xpClip = Clip("XP");
        audio.newBestClip = Clip("NewBest");
        Add("AdsManger").AddComponent<AdsManger>();
        var camera = Add("Main Camera", tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Animator>();

        // The five buttons, in the order of their position codes.
        var buttons = new[] { AddButton("Left", -1.5f, -3, null, "Button"), AddButton("Up", 0, -1.5f, null, "Button"),
            AddButton("Right", 1.5f, -3, null, "Button"), AddButton("Down", 0, -4.5f, null, "Button"), AddButton("Mid", 0, -3, null, "Button") };
        foreach (var button in buttons)
        {
            button.AddComponent<Animator>();
            button.AddComponent<LineRenderer>().enabled = false;
        }
        var buttonController = Add("Buttons").AddComponent<ButtonController>();
        buttonController.buttons = buttons;
        buttonController.sqrSnapRadius = 0.25f;
        buttonController.buttonTag = "Button";

        var scoreController = Add("Score", 2.4f, 4.4f).AddComponent<ScoreController>();
        scoreController.digits = AddDigits("ScoreDigit", 4, objects["Score"]);

        // The nugget prefab lies among the assets, outside the scene.
        var prefabs = Add("Prefabs");
        // With Prefabs inactive, the Nugget below is not activeInHierarchy, so Shown reports it
        // hidden. Its SpriteRenderer has no sprite, which also keeps it out of Nuggets.
        prefabs.SetActive(false);
        var nugget = Add("Nugget", parent: prefabs);
        nugget.AddComponent<SpriteRenderer>();
        nugget.AddComponent<Animator>();
        nugget.AddComponent<Rigidbody2D>();
        nugget.AddComponent<NuggetEntity>();

        // The finish menu: resume menu, game-over menu with its appraisal and XP plate.
        var finishMenu = Add("FinishMenu");
        finishMenuAnimator = finishMenu.AddComponent<Animator>();
        finishMenuAnimator.AddEvent("GameOverMenuSlideIn", "ShowXp");
        var finish = finishMenu.AddComponent<FinishMenuController>();
        var resume = Add("ResumeMenu", parent: finishMenu).AddComponent<ResumeMenuTouchDetect>();
        resume.finishMenuController = finish;
        resume.resumeButtonTag = "ResumeButton";
        // YesXp and YesAd share one position; ShowYesButton activates one and deactivates the
        // other.
        resume.yesXpButton = AddButton("YesXp", -1, 2.5f, objects["ResumeMenu"], "ResumeButton");
        resume.yesAdButton = AddButton("YesAd", -1, 2.5f, objects["ResumeMenu"], "ResumeButton");
        resume.noButton = AddButton("No", 1, 2.5f, objects["ResumeMenu"], "ResumeButton");
        // With a cost of 50, the XP resume button is clickable only while the player's XP total is
        // at least 50.
        resume.resumeXpCost = 50;
        var overMenu = Add("GameOverMenu", parent: finishMenu);
        var over = overMenu.AddComponent<GameOverMenuTouchDetect>();
        over.gameOverButtonTag = "GameOverButton";
        over.watchAdButton = AddButton("WatchAd", -1.5f, 0, overMenu, "GameOverButton");
        over.playAgainButton = AddButton("PlayAgain", 0, 0, overMenu, "GameOverButton");
        over.homePageButton = AddButton("Home", 1.5f, 0, overMenu, "GameOverButton");
        over.arenaReturnButton = AddButton("ArenaReturn", 0, 0, overMenu, "GameOverButton");
        over.textPlate = Add("TextPlate", parent: overMenu);
        over.banner = Add("Banner", parent: overMenu);
        over.xpPlate = Add("XPPlate", parent: overMenu);
        over.finishMenuController = finish;
        var xp = over.xpPlate.AddComponent<XPController>();
        xp.scoreController = scoreController;
        xp.digits = AddDigits("XPDigit", 4, over.xpPlate);
        var appraisal = Add("Appraisal", parent: overMenu).AddComponent<AppraisalController>();
        appraisal.scoreController = scoreController;
        appraisal.bannerGameOver = over.banner;
        appraisal.imagePlateRenderer = Add("ImagePlate", parent: overMenu).AddComponent<SpriteRenderer>();
        appraisal.textPlateRenderer = over.textPlate.AddComponent<SpriteRenderer>();
        appraisal.xpController = xp;
        appraisal.appraisalImages = Sprites("image", 7);
        appraisal.appraisalTexts = Sprites("text", 16);
        finish.xpController = xp;
        finish.resumeMenuController = resume;
        finish.gameOverMenuController = over;
        over.xpController = xp;

        // The level control.
        var levelObject = Add("Level");
        // The screen's width-to-height ratio times ten. For a 9:16 screen that is 0.5625 × 10 =
        // 5.625, and Nuggets uses half of this value as its visible range.
        var camWidth = Screen.width / (float)Screen.height * 2 * 5f;
        if (level == "color")
        {
            idNames = colourNames;
            var control = levelObject.AddComponent<ColorChangeLevelControl>();
            control.levelIndex = 0;
            control.buttonController = buttonController;
            control.scoreController = scoreController;
            control.finishMenuController = finish;
            control.appraisalController = appraisal;
            control.buttonSprites = Sprites("button", 5);
            control.buttonSpriteColors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(0.5f, 0, 1) };
            // Button sprite i gets colour i and colour id i. The ids index colourNames, so Buttons
            // prints Left=red, Up=green, Right=blue, Down=yellow and Mid=purple.
            control.buttonSpriteColorIds = new[] { 0, 1, 2, 3, 4 };
            control.nuggetPrefab = nugget;
            control.nuggetSpawnPositionY = 1;
            control.nuggetNum = 7;
            control.nuggetSprites = new[] { new Sprite("nugget", new Vector2(0.8f, 0.8f)) };
            control.initialSpeedMultiplier = 0.1f;
            control.speedUpMultiplier = 0.02f;
            control.highestSpeedCappingPercent = 0.5f;
            // Each lambda runs after AddCombo's shared settings, so it may set any field,
            // including the shared ones.
            control.clearComboController = AddCombo("ClearCombo", -2, c => { c.isClearCombo = true; c.coolDownTime = 10; c.comboXPExpence = 20; });
            control.jumpComboController = AddCombo("JumpCombo", 0, c => { c.isJumpCombo = true; c.jumpComboAvailableTimeSinceStart = 5; c.comboXPExpence = 50; });
            control.slowComboController = AddCombo("SlowCombo", 2, c => { c.isSlowCombo = true; c.coolDownTime = 10; c.comboXPExpence = 10; c.slowEffectiveTime = 3; c.slowDownMultiplier = 0.5f; });
        }
        else
        {
            idNames = fruitNames;
            // The fixed level replaces each button's sprite with one named after the fruit at the
            // same index.
            for (int i = 0; i < 5; ++i)
                buttons[i].GetComponent<SpriteRenderer>().sprite = new Sprite(fruitNames[i], new Vector2(1.2f, 1.2f));
            var control = levelObject.AddComponent<FixedTimeLevelControl>();
            control.levelIndex = 1;
            control.buttonController = buttonController;
            control.scoreController = scoreController;
            control.finishMenuController = finish;
            control.appraisalController = appraisal;
            progressController = Add("TimeBar", 0, 3.5f).AddComponent<ProgressController>();
            progressController.bar = Add("Bar", 0, 3.5f, objects["TimeBar"]);
            progressController.barWidth = camWidth;
            control.progressController = progressController;
            control.buttonSpriteIds = new[] { 0, 1, 2, 3, 4 };
            control.gamePlayTime = 30;
            control.nuggetTransitionTime = 0.2f;
            control.nuggetPrefab = nugget;
            // Half of camWidth minus 0.4, negated: for a camWidth of 5.625 that is -(5.625 - 0.8)
            // / 2 = -2.4125.
            control.nuggetSpawnPositionX = -(camWidth - 0.8f) / 2;
            control.nuggetSpawnPositionY = 1;
            control.nuggetNum = 7;
            // Nugget sprite i is named after fruit i, the same name idNames gives id i.
            control.nuggetSprites = fruitNames.Select(n => new Sprite(n, new Vector2(0.8f, 0.8f))).ToArray();
            control.nuggetSpriteIds = new[] { 0, 1, 2, 3, 4 };
        }
        // Both menus reach the active level control through this one object, whichever component
        // Make put on it.
        resume.levelControlGameObject = levelObject;
        over.levelControlGameObject = levelObject;

        // The switch between arena menu and game, and the arena menu.
        var playMode = Add("PlayMode").AddComponent<PlayModeController>();
        var arenaMenu = Add("ArenaMenu");
        playMode.arenaMenu = arenaMenu;
        playMode.levelControlGameObject = levelObject;
        playMode.transitionTime = 0.5f;
        var arena = arenaMenu.AddComponent<ArenaMenuController>();
        arena.playModeController = playMode;
        arena.levelControllerGameObject = levelObject;
        arena.welcomeText = Add("WelcomeText", 0, 3, arenaMenu);
        arena.scoreAndRankPanel = Add("ScoreAndRankPanel", 0, 3, arenaMenu);
        // Both panels start inactive, so Shown leaves them out until something activates them.
        arena.welcomeText.SetActive(false);
        arena.scoreAndRankPanel.SetActive(false);
        arena.watchAdButton = AddButton("ArenaWatchAd", 0, 0, arenaMenu, "ArenaButton");
        arena.start1Button = AddButton("Start1", 0, 0, arenaMenu, "ArenaButton");
        arena.start2Button = AddButton("Start2", 0, 0, arenaMenu, "ArenaButton");
        arena.start3Button = AddButton("Start3", 0, 0, arenaMenu, "ArenaButton");
        arena.homeButton = AddButton("ArenaHome", 0, 1.5f, arenaMenu, "ArenaButton");
        over.playModeController = playMode;
    }

    ComboController AddCombo(string name, float x, Action<ComboController> set)
    {
        // The combo sits at height 4.4, the score's row, and its mask child sits one unit above
        // it.
        var combo = Add(name, x, 4.4f).AddComponent<ComboController>();
        combo.mask = Add(name + "Mask", x, 5.4f, objects[name]);
        combo.startPositionY = 0;
        combo.endPositionY = 1;
        set(combo);
        return combo;
    }

    // Frames.

    public void Step(params Touch[] touches) { Host.Step(Frame, touches); }

    /// <summary>
    /// Rounds to whole frames, with at least one: 0.5 s runs 30 frames, 0.01 s runs 1, and 0 also
    /// runs 1.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int i = 0; i < Mathf.Max(1, (int)Math.Round(seconds / Frame)); ++i) Step();
    }

    Vector2 ScreenPoint(GameObject go) { return Camera.main.WorldToScreenPoint(go.transform.position); }

    static Touch TouchAt(Vector2 point, TouchPhase phase) { return new Touch { fingerId = 0, position = point, phase = phase }; }

    // A touch that begins on the object of that name and ends on the next frame.
    public string Tap(string name)
    {
        // A name that is missing or not shown is reported, and no frame runs.
        var error = Check(name);
        if (error != null) return error;
        var point = ScreenPoint(objects[name]);
        Step(TouchAt(point, TouchPhase.Began));
        Step(TouchAt(point, TouchPhase.Ended));
        return null;
    }

    // Begins on the first, moves over the others, ends on the last.
    public string Swipe(params string[] names)
    {
        // Select is lazy, so checking stops at the first name that fails and only that error is
        // returned; no frame runs then.
        var error = names.Select(Check).FirstOrDefault(e => e != null);
        if (error != null) return error;
        Step(TouchAt(ScreenPoint(objects[names[0]]), TouchPhase.Began));
        // Each later name gets two Moved frames. So swipe Left Mid Right runs six frames: Began at
        // Left, two at Mid, two at Right, and Ended at Right.
        foreach (var name in names.Skip(1))
        {
            Step(TouchAt(ScreenPoint(objects[name]), TouchPhase.Moved));
            Step(TouchAt(ScreenPoint(objects[name]), TouchPhase.Moved));
        }
        Step(TouchAt(ScreenPoint(objects[names.Last()]), TouchPhase.Ended));
        return null;
    }

    string Check(string name)
    {
        if (!objects.ContainsKey(name)) return "no object named " + name;
        return Shown(objects[name]) ? null : name + " is not on the screen";
    }

    // Active, and not inside a panel of the finish menu that its animator has slid away.
    public bool Shown(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        // The latest trigger ending in SlideIn names the panel in view. With none yet, slide is
        // null and both panels count as hidden.
        var slide = finishMenuAnimator.triggers.LastOrDefault(t => t.EndsWith("SlideIn"));
        // The walk starts at go itself, so the panel objects are tested too. After
        // GameOverMenuSlideIn, for example, the No button under ResumeMenu is not shown.
        for (var t = go.transform; t != null; t = t.parent)
            if ((t.gameObject.name == "ResumeMenu" || t.gameObject.name == "GameOverMenu") && slide != t.gameObject.name + "SlideIn")
                return false;
        return true;
    }

    // What a player sees and hears.

    string Digits(string name)
    {
        // Matches the name plus exactly one character, which fits groups of up to ten digits, and
        // keeps only the sprite names of enabled digits.
        var shown = objects.Values.Where(g => g.name.StartsWith(name) && g.name.Length == name.Length + 1)
            .Select(g => g.GetComponent<SpriteRenderer>()).Where(r => r.enabled).Select(r => r.sprite.name);
        // Digits were added units first, so reversing puts the highest shown digit first. Sprites
        // 2 and 4, with the other digits hidden, give 42.
        return string.Concat(shown.Reverse());
    }

    public string Score() { return Digits("ScoreDigit"); }

    public string XPShown() { return Digits("XPDigit"); }

    public string Nuggets()
    {
        var half = Screen.width / (float)Screen.height * 5f;
        // Keeps nuggets that have a sprite and whose local x lies strictly between minus half and
        // half, then orders them left to right.
        var nuggets = UnityEngine.Object.FindObjectsOfType<NuggetEntity>().Where(n => n.GetComponent<SpriteRenderer>().sprite != null && Math.Abs(n.GetPositionX()) < half).OrderBy(n => n.GetPositionX());
        // A nugget whose animator last got the Solved trigger is prefixed with *, and its id picks
        // its name from idNames.
        return string.Join(" ", nuggets.Select(n => (n.GetComponent<Animator>().triggers.LastOrDefault() == "Solved" ? "*" : "") + idNames[n.GetId()]));
    }

    public List<string> ShownNames()
    {
        // Buttons are found by their colliders, and menus, combos, texts and panels by their name
        // endings. (faded) marks an alpha below 1, such as a resume button at 0.3. An object
        // without a SpriteRenderer yields null, which never compares below 1.
        return objects.Values.Where(g => g.GetComponent<BoxCollider2D>() != null || g.name.EndsWith("Combo") || g.name.EndsWith("Menu") || g.name.EndsWith("Text") || g.name.EndsWith("Panel"))
            .Where(Shown).Select(g => g.name + (g.GetComponent<SpriteRenderer>()?.color.a < 1 ? "(faded)" : "")).ToList();
    }

    public string Buttons()
    {
        // Position names follow the button order in Make, so name i pairs with idNames[i].
        return "buttons: " + string.Join(" ", new[] { "Left", "Up", "Right", "Down", "Mid" }.Select((b, i) => b + "=" + idNames[i]));
    }

    public string Print()
    {
        var lines = new List<string> { "score " + Score() + "   nuggets (left to right, * solved): " + Nuggets() };
        // The bar moves from 0 to -barWidth, so this reads 100% at the start and 0% at the end;
        // halfway, x = -barWidth/2 gives 50%.
        if (progressController != null)
            lines[0] += "   time bar " + (int)Math.Round(100 * (1 + progressController.bar.transform.localPosition.x / progressController.barWidth)) + "%";
        lines.Add("XP total " + GameController.instance.GetXpScore() + "   arena trials " + GameController.instance.GetArenaTrialNum());
        lines.Add("shown: " + string.Join(" ", ShownNames()));
        // The appraisal and the XP earned are printed only while the game-over panel is shown.
        if (Shown(objects["GameOverMenu"]))
            lines.Add("appraisal " + objects["ImagePlate"].GetComponent<SpriteRenderer>().sprite?.name + " " + objects["TextPlate"].GetComponent<SpriteRenderer>().sprite?.name
                + (objects["Banner"].activeSelf ? " with banner" : "") + "   XP earned " + XPShown());
        // Requests starting with Nugget are left out. Clearing after each printout makes every
        // printout list only what came since the previous one.
        lines.Add("asked: " + string.Join("; ", Host.Asked.Where(a => !a.StartsWith("Nugget"))));
        Host.Asked.Clear();
        return string.Join(Environment.NewLine, lines);
    }
}
