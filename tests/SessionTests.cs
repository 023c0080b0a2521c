/*
 * These tests drive the example host with scripts of user commands (tap, wait, key, pause, resume,
 * show) and check what it renders and saves. Each test starts from fresh preferences from
 * Host.NewPrefs and passes them to Host.Run with a script. It then splits the output into one
 * snapshot per show command with Host.Shows and matches lines with Host.Has. Saved state is read
 * back as XML through Host.Settings. Some tests edit that XML and call Host.WriteSettings before a
 * second Run on the same prefs, so state carries from one run to the next only through prefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

/// <summary>What a user does, typed into the example host as a user runs it.</summary>
public class SessionTests
{
    /// <summary>
    /// Each screen-changing tap here is followed by a one-second wait, so the next tap finds the
    /// new menu; the path ends on Stage 1 of Level 1 in the Adults set.
    /// </summary>
    static readonly string[] ToFirstStage = { "tap Adults", "wait 1", "tap Level 1", "wait 1", "tap Stage 1", "wait 1" };

    /// <summary>
    /// Flattens a mix of single commands and command arrays into one script, keeping order; any
    /// part that is not a string is cast to IEnumerable&lt;string&gt; and throws if it is not one.
    /// For example, Script(ToFirstStage, "tap Resume") gives 7 commands.
    /// </summary>
    static string[] Script(params object[] parts)
    {
        return parts.SelectMany(p => p is string ? new[] { (string)p } : (IEnumerable<string>)p).ToArray();
    }

    /// <summary>
    /// Walks Set/LevelStatistics/LevelStatistics[level]/StageStatistics/StageStatistics[stage] with
    /// zero-based indexes, so (0, 1) is what the menus call Level 1 Stage 2. An index past the end
    /// makes ElementAt throw, and a missing element makes the next call throw
    /// NullReferenceException.
    /// </summary>
    static XElement Stage(XElement settings, string set, int level, int stage)
    {
        return settings.Element(set).Element("LevelStatistics").Elements("LevelStatistics").ElementAt(level)
            .Element("StageStatistics").Elements("StageStatistics").ElementAt(stage);
    }

    /// <summary>
    /// Follows child names in order and returns the text of the last one; an empty path returns the
    /// element's own value, and a missing name throws NullReferenceException.
    /// </summary>
    static string Value(XElement element, params string[] path)
    {
        foreach (string name in path)
        {
            element = element.Element(name);
        }
        return element.Value;
    }

    [Fact]
    public void StartShowsTheTitleWithDemoInsectsAndMusic()
    {
        // Single also checks that the one show command produced exactly one snapshot.
        string[] show = Host.Shows(Host.Run(Host.NewPrefs(), "wait 3", "show")).Single();
        Assert.True(Host.Has(show, "Title Menu Title", "Swat the mosquitoes!"));
        Assert.True(Host.Has(show, "Music Player", "plays Title Music (loop)"));
        // Demo insects are sprite lines with an id that carry no [tap] marker, so they cannot be
        // swatted on the title.
        Assert.Contains(show, l => l.Contains(" (#") && l.Contains("sprite at") && !l.Contains("[tap]"));
    }

    [Fact]
    public void KidsOpenTheLevelMenuAndKeepTheirOwnStatistics()
    {
        string prefs = Host.NewPrefs();
        // The show after "tap Kids" is the only one, so the menu check uses snapshot 0.
        string output = Host.Run(prefs, Script("tap Kids", "wait 1", "show", "tap Level 1", "wait 1", "tap Stage 1", "wait 1", "tap Resume",
            Host.SwatFor(30, "Basic", "Speedy")));
        Assert.True(Host.Has(Host.Shows(output)[0], "Level Menu Title"));
        // Analytics report zero-based level and stage, so the first stage logs level=0 stage=0.
        Assert.Contains("Analytics VictoryHealth level=0 stage=0", output);
        XElement settings = Host.Settings(prefs);
        // A Kids win counts only in KidsGameStatistics; the Adult count for the same stage stays
        // 0.
        Assert.Equal("1", Value(Stage(settings, "KidsGameStatistics", 0, 0), "Win", "Count"));
        Assert.Equal("0", Value(Stage(settings, "AdultGameStatistics", 0, 0), "Win", "Count"));
    }

    [Fact]
    public void LevelMenuOpensTheFirstLevelOffersTheUnlockForTheOthersAndGoesBack()
    {
        List<string[]> shows = Host.Shows(Host.Run(Host.NewPrefs(),
            "tap Adults", "wait 1", "show", "tap Level 2", "show", "tap Play With Ads", "show", "tap Back", "wait 1", "show"));
        // Tint 0.50 marks the open level and 0.13 the locked one.
        Assert.True(Host.Has(shows[0], "Level 1:", "tint 0.50"));
        Assert.True(Host.Has(shows[0], "Level 2:", "tint 0.13"));
        Assert.True(Host.Has(shows[0], "Level 2 Lock"));
        Assert.True(Host.Has(shows[1], "Overlay Message", "Unlock all levels"));
        // Choosing to play with ads closes the offer and removes the level lock in the same
        // snapshot.
        Assert.False(Host.Has(shows[2], "Overlay Message"));
        Assert.False(Host.Has(shows[2], "Level 2 Lock"));
        Assert.True(Host.Has(shows[3], "Title Menu Title"));
    }

    [Fact]
    public void StageMenuNumbersFifteenStagesLocksThoseNotReachedAndGoesBack()
    {
        List<string[]> shows = Host.Shows(Host.Run(Host.NewPrefs(),
            "tap Adults", "wait 1", "tap Level 1", "wait 1", "show", "tap Stage 2", "wait 1", "show", "tap Back", "wait 1", "show"));
        for (int stage = 1; stage <= 15; stage++)
        {
            // Labels hold the number in quotes, for example "Stage 3 Label" with "3".
            Assert.True(Host.Has(shows[0], "Stage " + stage + " Label", "\"" + stage + "\""));
        }
        Assert.True(Host.Has(shows[0], "Stage 1:", "tint 0.50"));
        // Stage 2 is not yet reached, so it is dimmer (0.25) than the open Stage 1 (0.50).
        Assert.True(Host.Has(shows[0], "Stage 2:", "tint 0.25"));
        Assert.True(Host.Has(shows[1], "Stage Menu Title"));
        // Tapping a locked stage stays on the stage menu and never starts play.
        Assert.False(Host.Has(shows[1], "The Monkey"));
        Assert.True(Host.Has(shows[2], "Level Menu Title"));
    }

    [Fact]
    public void PlayingAStageBringsWavesThatFeedOnTheMonkeyAndTapsSwatThem()
    {
        List<string[]> shows = Host.Shows(Host.Run(Host.NewPrefs(), Script(ToFirstStage, "tap Resume", "wait 1", "show", "wait 12", "show",
            "tap Basic", "wait 0.5", "show")));
        string[] formation = shows[0].Where(l => l.StartsWith("Basic (#")).ToArray();
        Assert.Equal(4, formation.Length);
        // Takes the x coordinate after "at (" up to the first comma; two distinct values among the
        // four Basic insects means the wave stands in two columns.
        Assert.Equal(2, formation.Select(l => l.Substring(l.IndexOf("at (") + 4).Split(',')[0]).Distinct().Count());
        Assert.True(Host.Has(shows[1], "Health:"));
        // After 12 seconds the health bar is no longer at its full 200x20, so the insects have
        // fed.
        Assert.False(Host.Has(shows[1], "Health:", "size 200x20"));
        // A swatted insect shows as an 80x80 faded splat with no [tap] marker.
        Assert.Contains(shows[2], l => l.Contains(" (#") && l.Contains("size 80x80 alpha") && !l.Contains("[tap]"));
    }

    [Fact]
    public void WinningSavesStarsAndUnlocksTheNextStageAndLosingTheFriendsEndsIt()
    {
        string prefs = Host.NewPrefs();
        List<string[]> shows = Host.Shows(Host.Run(prefs, Script(ToFirstStage, "tap Resume", Host.SwatFor(30, "Basic", "Speedy"), "show",
            "tap Next", "wait 1", "show", "wait 2", Host.SwatFor(10, "ButterFly", "DragonFly"), "show",
            "tap Menu", "wait 1", "key escape", "wait 1", "show")));
        // Snapshot 0 is the win overlay, 1 is Stage 2 in play, 2 is the loss overlay and 3 is the
        // level menu after escape.
        Assert.True(Host.Has(shows[0], "Overlay Message", "Stage cleared!"));
        Assert.True(Host.Has(shows[0], "Overlay Level", "Level 1  Stage 1"));
        Assert.True(Host.Has(shows[0], "Star 3:"));
        Assert.True(Host.Has(shows[1], "Friend 3:"));
        Assert.False(Host.Has(shows[1], "Overlay Message"));
        Assert.True(Host.Has(shows[2], "Overlay Message", "The monkey lost."));
        Assert.True(Host.Has(shows[2], "Overlay Level", "Level 1  Stage 2"));
        Assert.True(Host.Has(shows[3], "Level 1 Stars", "= 3"));
        XElement settings = Host.Settings(prefs);
        Assert.Equal("3", Value(Stage(settings, "AdultGameStatistics", 0, 0), "Win", "MaxStars"));
        // Settings index stage 1 as the loss on what the overlay calls Stage 2.
        Assert.Equal("1", Value(Stage(settings, "AdultGameStatistics", 0, 1), "Lose", "Count"));
        // UnlockStageIndex 1 means the second stage is now open.
        Assert.Equal("1", Value(settings, "AdultGameStatistics", "UnlockStageIndex"));
    }

    [Fact]
    public void PauseByButtonEscapeOrTheAppLeavingOffersMenuRestartResumeAndHowToPlay()
    {
        string output = Host.Run(Host.NewPrefs(), Script(ToFirstStage, "tap Resume", "wait 0.5",
            "tap Pause", "tap Basic", "show", "tap Resume", "wait 1", "key escape", "show", "tap How To Play", "wait 1",
            "pause", "show", "resume", "tap Restart", "wait 1", "show", "tap Pause", "tap Restart", "wait 3", "show",
            "tap Pause", "tap Menu", "wait 1", "show"));
        List<string[]> shows = Host.Shows(output);
        // The first three snapshots come from the Pause button, the escape key and the app
        // pausing; each must offer the same pause menu.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Host.Has(shows[i], "Overlay Message", "Paused"));
            Assert.True(Host.Has(shows[i], "How To Play:", "[tap]"));
        }
        // A tap on an insect while paused plays no slap sound.
        Assert.DoesNotContain(shows[0], l => l.Contains("plays Slap"));
        // Restarting from the pause menu logs a stage that was neither won nor lost.
        Assert.Contains("Analytics NoWinNoLossRemainingCount level=0 stage=0", output);
        Assert.False(Host.Has(shows[3], "Overlay Message"));
        Assert.True(Host.Has(shows[3], "The Monkey"));
        // After the second restart and three seconds, a new wave is buzzing.
        Assert.True(Host.Has(shows[4], "Basic (#", "plays Mosquito Buzz"));
        Assert.True(Host.Has(shows[5], "Stage Menu Title"));
    }

    [Fact]
    public void TheTutorialShowsTheFirstTimeOnlyAndClosingItResumes()
    {
        List<string[]> shows = Host.Shows(Host.Run(Host.NewPrefs(), Script(ToFirstStage, "show", "tap Resume", "wait 2", "show",
            "tap Pause", "tap Menu", "wait 1", "tap Stage 1", "wait 1", "show")));
        Assert.True(Host.Has(shows[0], "Overlay Message", "How to play"));
        Assert.True(Host.Has(shows[0], "Tutorial Page 1", "Tap the mosquitoes"));
        Assert.False(Host.Has(shows[1], "Overlay Message"));
        Assert.Contains(shows[1], l => l.StartsWith("Basic (#"));
        // Entering Stage 1 a second time skips the tutorial and goes straight to play.
        Assert.False(Host.Has(shows[2], "Tutorial Page"));
        Assert.True(Host.Has(shows[2], "The Monkey"));
    }

    [Fact]
    public void EndlessModeCountsSplatsAndEndsWhenTheMonkeyDies()
    {
        List<string[]> shows = Host.Shows(Host.Run(Host.NewPrefs(), Script("tap Endless", "wait 2",
            Host.SwatFor(20, "Basic", "Drunk", "Speedy", "Armored", "Exploder", "Pregnant", "Baby"), "show", "wait 300", "show", "tap Menu", "wait 1", "show")));
        Assert.True(Host.Has(shows[0], "Timer"));
        // The timer leaves "000" once splats are counted.
        Assert.False(Host.Has(shows[0], "Timer", "\"000\""));
        // Three hundred seconds with no swats lets the insects kill the monkey.
        Assert.True(Host.Has(shows[1], "Overlay Message", "The monkey lost."));
        Assert.True(Host.Has(shows[2], "Title Menu Title"));
    }

    [Fact]
    public void MusicAndSoundTogglesSwitchOffAndAreSaved()
    {
        string prefs = Host.NewPrefs();
        // No wait is needed; the toggles act on the title screen at once.
        string[] show = Host.Shows(Host.Run(prefs, "tap Music", "tap Sound", "show")).Single();
        Assert.True(Host.Has(show, "Music: sprite", "tint 0.50"));
        Assert.True(Host.Has(show, "Sound: sprite", "tint 0.50"));
        Assert.False(Host.Has(show, "Music Player", "plays"));
        XElement settings = Host.Settings(prefs);
        // The one Sound toggle switches off all three sound settings as well as Music.
        foreach (string name in new[] { "Music", "FlySound", "SlapSound", "UISound" })
        {
            Assert.Equal("false", Value(settings, name));
        }
    }

    [Fact]
    public void AboutMenuOpensLinksResetsStorageAndGoesBack()
    {
        string prefs = Host.NewPrefs();
        string output = Host.Run(prefs, "tap Music", "tap About", "wait 1", "tap Website", "tap More Apps", "tap Reset Storage", "tap Back", "wait 1", "show");
        Assert.Contains("OpenURL https://www.example.org/", output);
        Assert.Contains("OpenURL market://details?id=org.example.moreapps", output);
        // Reset Storage puts Music back to true after it was switched off earlier in the same run.
        Assert.Equal("true", Value(Host.Settings(prefs), "Music"));
        Assert.True(Host.Has(Host.Shows(output).Single(), "Title Menu Title"));
    }

    [Fact]
    public void BackOnTheTitleSaysGoodbyeThenQuits()
    {
        // Only one snapshot is expected although there are two show commands, so the app has quit
        // before the second one.
        string output = Host.Run(Host.NewPrefs(), "wait 1", "key escape", "show", "wait 2", "show", "wait 1");
        Assert.True(Host.Has(Host.Shows(output).Single(), "Bye Menu Title", "Goodbye!"));
        Assert.Contains("Application.Quit", output);
    }

    [Fact]
    public void UnlockOfferFailsUnpaidFindsNothingToRestoreAndPlaysWithAds()
    {
        string prefs = Host.NewPrefs();
        List<string[]> shows = Host.Shows(Host.Run(prefs, "tap Unlock", "tap Buy", "show", "tap Restore", "show",
            "tap Unlock", "tap Play With Ads", "tap Endless", "wait 1", "show"));
        Assert.True(Host.Has(shows[0], "Purchase Failed"));
        Assert.True(Host.Has(shows[0], "Overlay Message", "Unlock all levels"));
        // Restore with nothing bought closes the offer.
        Assert.False(Host.Has(shows[1], "Overlay Message"));
        Assert.True(Host.Has(shows[2], "ad banner: shown"));
        XElement settings = Host.Settings(prefs);
        Assert.Equal("false", Value(settings, "UnlockAllLevels"));
        Assert.Equal("true", Value(settings, "AdsEnabled"));

        // A failure flagged for later is shown on the next start, and showing it clears the flag.
        settings.Element("ShowFailedErrorLater").Value = "true";
        Host.WriteSettings(prefs, settings);
        string[] later = Host.Shows(Host.Run(prefs, "wait 1", "show")).Single();
        Assert.True(Host.Has(later, "Purchase Failed"));
        Assert.Equal("false", Value(Host.Settings(prefs), "ShowFailedErrorLater"));
    }

    [Fact]
    public void ProgressStarsAndAudioSurviveARestartAndAVersionZeroSaveIsUpgraded()
    {
        string prefs = Host.NewPrefs();
        Host.Run(prefs, Script(ToFirstStage, "tap Resume", Host.SwatFor(30, "Basic", "Speedy"), "tap Menu", "wait 1", "tap Music"));
        // The second Run reuses prefs, so the audio setting and the stars from the first run must
        // be loaded from storage.
        List<string[]> shows = Host.Shows(Host.Run(prefs, "show", "tap Adults", "wait 1", "tap Level 1", "wait 1", "show"));
        Assert.True(Host.Has(shows[0], "Music: sprite", "tint 0.50"));
        Assert.False(Host.Has(shows[0], "Music Player", "plays"));
        Assert.True(Host.Has(shows[1], "Stage 1 Star 3"));
        Assert.True(Host.Has(shows[1], "Stage 2:", "tint 0.50"));

        XElement settings = Host.Settings(prefs);
        // Builds an old-style save that has one GameStatistics block holding the Adult progress,
        // with no per-set blocks and with Version 0.
        settings.Element("GameStatistics").ReplaceNodes(settings.Element("AdultGameStatistics").Nodes());
        settings.Element("AdultGameStatistics").Remove();
        settings.Element("KidsGameStatistics").Remove();
        settings.Element("Version").Value = "0";
        Host.WriteSettings(prefs, settings);
        // After the upgrade the Kids menu shows that progress, so the old statistics are loaded
        // into the Kids set.
        string[] upgraded = Host.Shows(Host.Run(prefs, "tap Kids", "wait 1", "tap Level 1", "wait 1", "show")).Single();
        Assert.True(Host.Has(upgraded, "Stage 1 Star 3"));
        Assert.True(Host.Has(upgraded, "Stage 2:", "tint 0.50"));
    }
}
