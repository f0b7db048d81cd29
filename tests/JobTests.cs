/*
 * xUnit tests that play the game through Host.Run commands and read the stub engine's static
 * state: Engine.Objects and Engine.Scene, PlayerPrefs, Time.timeScale, GameAnalytics.Events and
 * console output captured in a StringWriter. xUnit builds a new JobTests for every test, so before
 * each test the constructor resets the shared statics, redirects the console and starts the game
 * at scene 1. Play walks from the main menu through level selection into gameplay. The helpers
 * look objects up by name among those of the current scene.
 */
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

// The engine stand-in is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the example does, from cleared PlayerPrefs, and plays it
/// through the host's commands.</summary>
public class JobTests
{
    /// <summary>
    /// Collects all console output from construction on; Run returns the whole log, not only what
    /// its own commands printed.
    /// </summary>
    readonly StringWriter log = new();

    public JobTests()
    {
        // The stub keeps these in statics that outlive a test, so each run starts from cleared
        // prefs, full speed and no events.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Screen.sleepTimeout = 0;
        GameAnalytics.Events.Clear();
        // Redirected before Host.Start so the startup output, such as the analytics
        // initialisation, lands in the log.
        Console.SetOut(log);
        Host.Start();
    }

    string Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
        return log.ToString();
    }

    /// <summary>
    /// "wait 1" gives the level load time to reach scene 4, as the loading test checks.
    /// </summary>
    string Play(int level, params string[] commands) =>
        Run(new[] { "click MenuManager.PlayButtonClick", "click LevelManager.LevelSelected " + level, "wait 1" }.Concat(commands).ToArray());

    /// <summary>
    /// First throws if the current scene has no object of that name; the first match is returned
    /// even when hidden.
    /// </summary>
    static GameObject Object(string name) => Engine.Objects.First(o => o.name == name);
    /// <summary>
    /// Uses activeInHierarchy, so an object counts as hidden while any of its parents is.
    /// </summary>
    static bool Active(string name) => Object(name).activeInHierarchy;
    static string Text(string name) => Object(name).GetComponent<UnityEngine.UI.Text>().text;
    /// <summary>
    /// Splitting on a string gives one piece more than its occurrences, e.g. "aXbX" split on "X"
    /// gives three pieces, so a count of 2.
    /// </summary>
    static int Count(string output, string line) => output.Split(line).Length - 1;

    [Fact]
    public void OpeningTheMainMenuInitialisesAnalyticsAndShowsPlaceZero()
    {
        // The constructor's Host.Start already ran one frame, which built scene 1.
        Assert.Equal(1, Engine.Scene);
        Assert.Contains("GameAnalytics: initialized", log.ToString());
        // Exactly one event, since the constructor emptied the list.
        Assert.Equal(new[] { "Start Main Menu" }, GameAnalytics.Events);
        Assert.Contains("interstitial at place 0", log.ToString());
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
    }

    [Fact]
    public void BackLeavesTheLevelSelectionForTheMainMenu()
    {
        Run("click MenuManager.PlayButtonClick", "click LevelManager.BackButton");
        Assert.Equal(1, Engine.Scene);
        Assert.Equal("Start Main Menu", GameAnalytics.Events.Last());
    }

    [Fact]
    public void PlayOpensTheLevelSelection()
    {
        Run("click MenuManager.PlayButtonClick");
        Assert.Equal(2, Engine.Scene);
    }

    [Fact]
    public void RateUsAndMoreFunOpenTheStorePages()
    {
        var output = Run("click MenuManager.RateUs", "click MenuManager.MoreFun");
        Assert.Contains("OpenURL: " + ConsoliAds.Instance.RateUsURL(), output);
        Assert.Contains("OpenURL: " + ConsoliAds.Instance.MoreFunURL(), output);
    }

    [Fact]
    public void TheQuitDialogShowsAndHidesAndQuittingEndsTheGame()
    {
        Run("click MenuManager.ShowQuitDialog");
        Assert.True(Active("QuitDialoug"));
        Run("click MenuManager.CancelQuit");
        Assert.False(Active("QuitDialoug"));
        Run("click MenuManager.QuitGame");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void RemoveAdsStoresTheFlagFromTheMenuAndFromTheGame()
    {
        Run("click MenuManager.DisableAds");
        Assert.Equal(1, PlayerPrefs.GetInt("Ads"));
        PlayerPrefs.DeleteAll();
        Play(1, "click GameManager.DisableAds");
        Assert.Equal(1, PlayerPrefs.GetInt("Ads"));
    }

    [Fact]
    public void MyAppOpenOpensTheLink()
    {
        Assert.Contains("OpenURL: https://example.com", Run("click MenuManager.MyAppOpen https://example.com"));
    }

    [Fact]
    public void AFreshInstallUnlocksLevelOneOnly()
    {
        var output = Run("click MenuManager.PlayButtonClick");
        Assert.False(Active("Lock1"));
        Assert.True(Active("Lock2"));
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal("Start Level Selection", GameAnalytics.Events.Last());
        Assert.Contains("interstitial at place 2", output);
    }

    [Fact]
    public void LevelSelection_CurrentLevelAboveTenIsClampedToTenWithEveryLevelUnlocked()
    {
        // Set before the menu opens level selection, so level selection reads 11.
        PlayerPrefs.SetInt("CurrentLevel", 11);
        Run("click MenuManager.PlayButtonClick");
        Assert.Equal(10, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.False(Active("Lock10"));
    }

    [Fact]
    public void SelectingALevelShowsLoadingFillsTheBarAndLoadsTheGameplay()
    {
        Run("click MenuManager.PlayButtonClick", "click LevelManager.LevelSelected 3");
        Assert.True(Active("Loading"));
        Assert.Equal(3, PlayerPrefs.GetInt("SelectedLevel"));
        Assert.Equal("Start Level 3", GameAnalytics.Events.Last());
        // "wait 0.1" is 6 frames plus Show's one: the bar reads full while the scene is still 2.
        Run("wait 0.1");
        Assert.Equal(1, Object("ProgressBar").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.Equal(2, Engine.Scene);
        // Another 61 frames, after which the gameplay scene 4 is loaded.
        Run("wait 1");
        Assert.Equal(4, Engine.Scene);
    }

    [Fact]
    public void ALevelWithALoadSetsItsObjectiveTrolleyLoadSpawnAndTarget()
    {
        Play(2);
        Assert.Equal("TRANSPORT COWS FROM ONE FARM HOUSE TO ANOTHER", Text("ObjectiveStatment"));
        // Vector3 is a record struct, so this compares the three floats exactly.
        Assert.Equal(new Vector3(-579f, 73.6f, 600f), Object("TractorTrolly").transform.position);
        Assert.True(Active("TrollyLoading1") && Active("Target2"));
    }

    [Fact]
    public void LevelSetup_LevelEightSwapsToTheTractorAndItsArrow()
    {
        Play(8);
        Assert.True(Active("Tractor") && Active("Target8"));
        Assert.False(Active("TractorTrolly"));
        var arrow = Object("Arrow1").transform;
        // The expected value repeats the stub LookAt's own computation, so exact float equality
        // can hold.
        Assert.Equal((Object("Target8").transform.position - arrow.position).normalized, arrow.forward);
    }

    [Fact]
    public void TheMissionObjectiveOpensSlowedAndLetsPlayRestoresFullSpeed()
    {
        Play(1);
        Assert.True(Active("MissionObjective"));
        Assert.Equal(0.1f, Time.timeScale);
        Run("click GameManager.letsPlay");
        Assert.False(Active("MissionObjective"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DrivingPointsTheArrowAtTheTargetAndCountsDown()
    {
        // letsPlay's frame plus "wait 1" is 62 frames, about 1.03 s at timeScale 1.
        Play(2, "click GameManager.letsPlay", "wait 1");
        var arrow = Object("Arrow2").transform;
        Assert.Equal((Object("Target2").transform.position - arrow.position).normalized, arrow.forward);
        Assert.Equal("03 : 38", Text("timeText"));
        Assert.NotEqual(Color.red, Object("timeText").GetComponent<UnityEngine.UI.Text>().color);
    }

    [Fact]
    public void TimeOutEndsTheLevelOnce()
    {
        // 7260 frames plus one, about 121 s after letsPlay; with the 91 s timer test, this
        // brackets when level 8 runs out.
        var output = Play(8, "click GameManager.letsPlay", "wait 121");
        Assert.True(Active("GameOverDilog"));
        Assert.Equal("Fail Level 8", GameAnalytics.Events.Last());
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        // The log holds every line since construction, so this is the total count for the test.
        Assert.Equal(1, Count(output, "interstitial at place 5"));
        Assert.Equal(0.1f, Time.timeScale);
    }

    [Fact]
    public void Timer_TurnsRedUnderThirtySecondsAndGameOverShowsItsAdOnce()
    {
        // About 91 s after letsPlay; "00 : 28" is under thirty seconds, so the text must be red.
        Play(8, "click GameManager.letsPlay", "wait 91");
        Assert.Equal("00 : 28", Text("timeText"));
        Assert.Equal(Color.red, Object("timeText").GetComponent<UnityEngine.UI.Text>().color);
        var output = Run("click GameManager.GameOver", "click GameManager.GameOver");
        Assert.Equal(1, Count(output, "interstitial at place 5"));
        // Two GameOver calls give 100 coins against 50 for the single timeout, while the place-5
        // ad above is counted once.
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void LevelOneShowsFinalizeAtTheTrolleyHidesItOnLeavingAndFinalizeWins()
    {
        Play(1, "click GameManager.letsPlay", "enter Target1");
        Assert.True(Active("FinalizeButton"));
        Assert.False(Active("WinDialoug"));
        Run("exit Target1");
        Assert.False(Active("FinalizeButton"));
        Run("enter Target1", "click GameManager.GameWin");
        Assert.True(Active("WinDialoug"));
        Run("click GameManager.GameWin");
        // Still 150 after a second GameWin, the sum that one win pays at the target in the next
        // test.
        Assert.Equal(150, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void ReachingTheTargetWinsAndPays()
    {
        var output = Play(2, "click GameManager.letsPlay", "enter Target2");
        Assert.Contains("interstitial at place 4", output);
        Assert.Equal(150, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("Complete Level 2", GameAnalytics.Events.Last());
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.True(Active("WinDialoug"));
        Assert.Equal(0.1f, Time.timeScale);
        // 138000 frames at the asserted timeScale 0.1 are 230 s of game time, and no game over
        // follows the win.
        Run("wait 2300");
        Assert.False(Active("GameOverDilog"));
        Assert.Equal(150, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void Win_ReplayingALowerLevelLeavesCurrentLevel()
    {
        PlayerPrefs.SetInt("CurrentLevel", 6);
        // No letsPlay: the target is entered straight after loading.
        Play(2, "enter Target2");
        Assert.Equal(6, PlayerPrefs.GetInt("CurrentLevel"));
    }

    [Fact]
    public void Win_AFuelLevelFillsTheBarAndShowsTheWinDialogAfterTwoSeconds()
    {
        Play(3, "click GameManager.letsPlay", "enter Target3");
        Assert.Equal(150, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("Complete Level 3", GameAnalytics.Events.Last());
        // 61 frames in, the bar is filling and the dialog is still hidden; the second wait of 61
        // frames shows it.
        Run("wait 1");
        Assert.True(Active("Fuelbar"));
        Assert.True(Object("FuelFilling").GetComponent<UnityEngine.UI.Image>().fillAmount > 0.3f);
        Assert.False(Active("WinDialoug"));
        Run("wait 1");
        Assert.True(Active("WinDialoug"));
        Assert.Equal(4, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Equal(0.1f, Time.timeScale);
    }

    [Fact]
    public void PauseSlowsTheGameBehindItsDialogAndResumeRestoresIt()
    {
        var output = Play(1, "click GameManager.letsPlay", "click GameManager.GamePause");
        Assert.Contains("interstitial at place 3", output);
        Assert.True(Active("GamePauseDilog"));
        Assert.Equal(0.1f, Time.timeScale);
        Run("click GameManager.GameResume");
        Assert.False(Active("GamePauseDilog"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RestartNextLevelAndMainMenu()
    {
        // Restart brings the mission objective back; NextLevel and MainMenu are then run from the
        // same gameplay.
        Play(1, "click GameManager.letsPlay", "click GameManager.GameRestart");
        Assert.True(Active("MissionObjective"));
        Run("click GameManager.NextLevel");
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedLevel"));
        Assert.Equal("Start Level 2", GameAnalytics.Events.Last());
        Assert.Equal("TRANSPORT COWS FROM ONE FARM HOUSE TO ANOTHER", Text("ObjectiveStatment"));
        Run("click GameManager.MainMenu");
        Assert.Equal(1, Engine.Scene);
    }

    [Fact]
    public void NextLevel_PastLevelTenEndsOnTheMainMenu()
    {
        // Level 10's NextLevel stores 11, and after "wait 0.1" (7 frames) the main menu is open.
        Play(10, "click GameManager.NextLevel", "wait 0.1");
        Assert.Equal(11, PlayerPrefs.GetInt("SelectedLevel"));
        Assert.Equal(1, Engine.Scene);
    }
}
