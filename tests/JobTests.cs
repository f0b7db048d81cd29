using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

// The engine stand-in is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the example does, from cleared PlayerPrefs, and plays it
/// through the host's commands.</summary>
public class JobTests
{
    readonly StringWriter log = new();

    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Screen.sleepTimeout = 0;
        GameAnalytics.Events.Clear();
        Console.SetOut(log);
        Host.Start();
    }

    string Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
        return log.ToString();
    }

    [Fact]
    public void J1_OpeningTheMainMenuInitialisesAnalyticsAndShowsPlaceZero()
    {
        Assert.Equal(1, Engine.Scene);
        Assert.Contains("GameAnalytics: initialized", log.ToString());
        Assert.Equal(new[] { "Start Main Menu" }, GameAnalytics.Events);
        Assert.Contains("interstitial at place 0", log.ToString());
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
    }

    [Fact]
    public void J9_BackLeavesTheLevelSelectionForTheMainMenu()
    {
        Run("click MenuManager.PlayButtonClick", "click LevelManager.BackButton");
        Assert.Equal(1, Engine.Scene);
        Assert.Equal("Start Main Menu", GameAnalytics.Events.Last());
    }
}
