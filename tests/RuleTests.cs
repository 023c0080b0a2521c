/*
 * Tests the game's rules without going through the host process. Statistics, settings, Prefs,
 * position providers, randomized values and pausable waits are used as plain objects. Waves,
 * screens and purchases need the shared Scene. Objects a test makes are kept in created, and
 * Dispose destroys them after each test, since xUnit builds a new instance per test. Static state
 * that a test changes, namely Settings.saver, PauseHelper.IsPaused and GoogleIAB.Paid, is set back
 * in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's rules, tested in-process; the scene is built only where a rule needs it.</summary>
public class RuleTests : System.IDisposable
{
    /// <summary>
    /// Every GameObject a test makes, including the insects a wave spawns. Dispose destroys them so
    /// later tests see a scene without them.
    /// </summary>
    readonly List<GameObject> created = new List<GameObject>();

    /// <summary>Stores string data in memory, as PlayerPrefs would.</summary>
    class MemorySaver : IPrefsSaver
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public bool HasKey(string name)
        {
            return Values.ContainsKey(name);
        }

        public void Save(string name, string data)
        {
            Values[name] = data;
        }

        public string Load(string name)
        {
            // A missing name throws KeyNotFoundException here. The Missing case below gets null
            // from Prefs.Load, so that call must check HasKey first.
            return Values[name];
        }
    }

    public void Dispose()
    {
        // Tests that built no objects return here without stepping a frame.
        if (created.Count == 0)
        {
            return;
        }
        // Deactivated first: a live wave would run its Start (a second wave) in the frame that destroys it.
        foreach (GameObject go in created.Where(g => g != null))
        {
            go.SetActive(false);
            Object.Destroy(go);
        }
        // Destroy only takes effect when the frame ends, so this step finishes the teardown before
        // the next test runs.
        Player.Step();
    }

    static GameStatistics Stats(int level, int stage)
    {
        var stats = new GameStatistics();
        // SetDefaults runs before the unlock point is set, so the defaults cannot overwrite it.
        stats.SetDefaults();
        stats.UnlockLevelIndex = level;
        stats.UnlockStageIndex = stage;
        return stats;
    }

    [Theory]
    [InlineData(0, 0, 0, 0, 0, 1)]   // the current unlock point moves on
    [InlineData(0, 14, 0, 14, 1, 0)] // last stage of a level opens stage 0 of the next level
    [InlineData(5, 14, 5, 14, 5, 14)] // the very last stage stays
    [InlineData(1, 5, 1, 3, 1, 5)]   // replaying an earlier stage changes nothing
    [InlineData(1, 5, 0, 5, 1, 5)]   // same stage of an earlier level changes nothing
    [InlineData(1, 5, 1, 6, 1, 5)]   // a stage past the unlock point changes nothing
    public void UnlockNextStageIf_MovesOnlyFromTheUnlockPoint(int level, int stage, int wonLevel, int wonStage, int nextLevel, int nextStage)
    {
        // In the second case, winning stage 14 of level 0 moves the unlock point to level 1, stage
        // 0. Together with the six levels the upgrade test counts, this puts stages at 0 to 14 and
        // levels at 0 to 5, which is why 5/14 stays put.
        GameStatistics stats = Stats(level, stage);

        stats.UnlockNextStageIf(wonLevel, wonStage);

        Assert.Equal(nextLevel, stats.UnlockLevelIndex);
        Assert.Equal(nextStage, stats.UnlockStageIndex);
    }

    [Fact]
    public void VersionUpgrade_CopiesAVersion0SaveIntoBothModesOnce()
    {
        // A version 0 save holds everything in GameStatistics, with no per-mode copies.
        var old = new Settings { Version = 0, GameStatistics = Stats(2, 7) };
        old.GameStatistics.LevelStatistics[1].StageStatistics[3].Win.Stars = 3;
        old.GameStatistics.LevelStatistics[1].StageStatistics[3].Win.MaxStars = 3;
        old.GameStatistics.LevelStatistics[1].Lose.Count = 4;

        // The upgrade gives both modes their own copy of every unlock index, star and lose count,
        // and raises Version to 1.
        old.VersionUpgrade();

        Assert.Equal(1, old.Version);
        foreach (GameStatistics copy in new[] { old.KidsGameStatistics, old.AdultGameStatistics })
        {
            Assert.NotNull(copy);
            Assert.NotSame(old.GameStatistics, copy);
            Assert.Equal(2, copy.UnlockLevelIndex);
            Assert.Equal(7, copy.UnlockStageIndex);
            Assert.Equal(6, copy.LevelStatistics.Length);
            Assert.Equal(3, copy.LevelStatistics[1].StageStatistics[3].Win.Stars);
            Assert.Equal(3, copy.LevelStatistics[1].StageStatistics[3].Win.MaxStars);
            Assert.Equal(4, copy.LevelStatistics[1].Lose.Count);
        }
        // The two modes keep their own counters from now on.
        old.KidsGameStatistics.LevelStatistics[1].StageStatistics[3].Win.Stars = 1;
        Assert.Equal(3, old.AdultGameStatistics.LevelStatistics[1].StageStatistics[3].Win.Stars);
        Assert.Equal(3, old.GameStatistics.LevelStatistics[1].StageStatistics[3].Win.Stars);

        // A save already at version 1 is left alone. The 4 written into GameStatistics does not
        // reach either mode, and the kids stage index of 2 survives.
        var current = new Settings().SetDefaults();
        current.Version = 1;
        current.GameStatistics.UnlockLevelIndex = 4;
        current.KidsGameStatistics.UnlockStageIndex = 2;

        current.VersionUpgrade();

        Assert.Equal(1, current.Version);
        Assert.Equal(0, current.KidsGameStatistics.UnlockLevelIndex);
        Assert.Equal(2, current.KidsGameStatistics.UnlockStageIndex);
        Assert.Equal(0, current.AdultGameStatistics.UnlockLevelIndex);
    }

    [Fact]
    public void Prefs_RoundTripKeepsStoredFieldsOnly()
    {
        var saver = new MemorySaver();
        var settings = new Settings().SetDefaults();
        settings.Version = 1;
        settings.UnlockAllLevels = true;
        settings.AdsEnabled = true;
        settings.Music = false;
        settings.ShowFailedErrorLater = true;
        settings.hasSeenMosquito[3] = true;
        settings.AdultGameStatistics.UnlockLevelIndex = 3;
        settings.AdultGameStatistics.LevelStatistics[2].StageStatistics[9].Win.Stars = 2;
        settings.AdultGameStatistics.LevelStatistics[2].StageStatistics[9].Win.TimeSpent = 12.5f;
        settings.isKidsMode = true;
        settings.EnableAllStages = true;
        settings.ForceWin = true;

        // The object goes through the saver and back, so every assertion below reads a newly built
        // Settings.
        Prefs.Save("Settings", settings, saver);
        Settings loaded = Prefs.Load<Settings>("Settings", saver);

        Assert.NotSame(settings, loaded);
        Assert.Equal(1, loaded.Version);
        Assert.True(loaded.UnlockAllLevels);
        Assert.True(loaded.AdsEnabled);
        Assert.False(loaded.Music);
        // AllAudio was never set, so this shows a default surviving the round trip.
        Assert.True(loaded.AllAudio);
        Assert.True(loaded.ShowFailedErrorLater);
        Assert.Equal(new[] { false, false, false, true, false, false, false, false }, loaded.hasSeenMosquito);
        Assert.Equal(3, loaded.AdultGameStatistics.UnlockLevelIndex);
        Assert.Equal(2, loaded.AdultGameStatistics.LevelStatistics[2].StageStatistics[9].Win.Stars);
        Assert.Equal(12.5f, loaded.AdultGameStatistics.LevelStatistics[2].StageStatistics[9].Win.TimeSpent);
        // The kids statistics were untouched, yet level 5 still comes back with its 15 default
        // stages.
        Assert.Equal(15, loaded.KidsGameStatistics.LevelStatistics[5].StageStatistics.Length);
        // XmlIgnore fields are not stored.
        Assert.False(loaded.isKidsMode);
        Assert.False(loaded.EnableAllStages);
        Assert.False(loaded.ForceWin);

        // A name the saver lacks gives null rather than a default object.
        Assert.Null(Prefs.Load<Settings>("Missing", saver));
        // Settings.Load reads through the static saver, so an empty one is swapped in and the
        // previous saver is put back in finally for the other tests.
        IPrefsSaver before = Settings.saver;
        Settings.saver = new MemorySaver();
        try
        {
            // With nothing saved, Load falls back to defaults: levels locked, six levels per mode,
            // and kids unlock level 0.
            Settings fresh = Settings.Load();
            Assert.False(fresh.UnlockAllLevels);
            Assert.Equal(6, fresh.AdultGameStatistics.LevelStatistics.Length);
            Assert.Equal(0, fresh.KidsGameStatistics.UnlockLevelIndex);
        }
        finally
        {
            Settings.saver = before;
        }
    }

    [Fact]
    public void UpdateStatistics_RebuildsTheActiveModesLevelTotalsFromStages()
    {
        var settings = new Settings().SetDefaults();
        // Only the active mode is rebuilt, so the adult value of 77 must survive.
        settings.isKidsMode = true;
        LevelStatistics level = settings.KidsGameStatistics.LevelStatistics[1];
        level.Win.Stars = 99;
        level.Lose.Count = 42;
        level.StageStatistics[0].Win.Stars = 3;
        level.StageStatistics[0].Win.Count = 1;
        level.StageStatistics[0].Win.TimeSpent = 10f;
        level.StageStatistics[4].Win.Stars = 2;
        level.StageStatistics[4].Win.Count = 2;
        level.StageStatistics[4].Win.Splat = 30;
        level.StageStatistics[4].Lose.Count = 3;
        level.StageStatistics[14].Win.TimeSpent = 5f;
        settings.AdultGameStatistics.LevelStatistics[1].Win.Stars = 77;
        IPrefsSaver before = Settings.saver;
        var saver = new MemorySaver();
        Settings.saver = saver;
        try
        {
            // Two calls show the totals are rebuilt rather than added to. The stages give 3+2 = 5
            // stars, 1+2 = 3 wins, 30 splats, 10+5 = 15 seconds and 3 losses, replacing the 99 and
            // 42 on both passes; summing again would give 10 stars on the second.
            for (int call = 0; call < 2; call++)
            {
                settings.UpdateStatistics();

                Assert.Equal(5, level.Win.Stars);
                Assert.Equal(3, level.Win.Count);
                Assert.Equal(30, level.Win.Splat);
                Assert.Equal(15f, level.Win.TimeSpent);
                Assert.Equal(3, level.Lose.Count);
                Assert.Equal(0, settings.KidsGameStatistics.LevelStatistics[0].Win.Stars);
                Assert.Equal(77, settings.AdultGameStatistics.LevelStatistics[1].Win.Stars);
            }
            // UpdateStatistics also saves through Settings.saver under the name Settings, with the
            // rebuilt totals in it.
            Assert.True(saver.HasKey("Settings"));
            Assert.Equal(5, Prefs.Load<Settings>("Settings", saver).KidsGameStatistics.LevelStatistics[1].Win.Stars);
        }
        finally
        {
            Settings.saver = before;
        }
    }

    WaveDefinition NewWave(params MosquitoType[] types)
    {
        // Makes sure the shared scene exists before the wave object is built beside it.
        Scene.Get();
        var go = new GameObject("Test Wave");
        created.Add(go);
        // The wave's own DefaultFlyBehaviourProvider is the one later tests read back with
        // GetComponent.
        go.AddComponent<DefaultFlyBehaviourProvider>();
        var wave = go.AddComponent<WaveDefinition>();
        wave.Mosquitos = types.Select(t => new MosquitoInWave { Type = t }).ToArray();
        wave.WaveInStage = new WaveInStage();
        wave.StageInLevel = new StageInLevel();
        return wave;
    }

    InsectBase[] Create(WaveDefinition wave)
    {
        InsectBase[] insects = wave.CreateWave();
        // The spawned insects are added to created too, so Dispose removes them with the wave.
        created.AddRange(insects.Select(i => i.gameObject));
        return insects;
    }

    static string[] Types(InsectBase[] insects)
    {
        // Takes the part of each name before its first space. A name without a space makes IndexOf
        // return -1, and Substring then throws.
        return insects.Select(i => i.name.Substring(0, i.name.IndexOf(' '))).ToArray();
    }

    static IntRandomizedValue Speed(InsectBase insect)
    {
        // The cast throws for an insect whose fly provider is of another type.
        return ((DefaultFlyBehaviourProvider)insect.FlyBehaviourProvider).SpeedRange;
    }

    [Fact]
    public void CreateWave_FillsTheProvidersSlots()
    {
        WaveDefinition grid = NewWave(MosquitoType.Basic);
        grid.PositionProvider = grid.gameObject.AddComponent<GridPositionProvider>();
        ((GridPositionProvider)grid.PositionProvider).CountOnOneSide = 2;
        // A 2 by 2 grid has four slots, and its single listed type fills all four.
        Assert.Equal(new[] { "Basic", "Basic", "Basic", "Basic" }, Types(Create(grid)));

        WaveDefinition circle = NewWave(MosquitoType.Basic, MosquitoType.Speedy);
        circle.PositionProvider = circle.gameObject.AddComponent<CirclePositionProvider>();
        ((CirclePositionProvider)circle.PositionProvider).Count = 5;
        // In these cases only the first listed type is repeated to fill the provider's slots,
        // while the later types appear once each.
        Assert.Equal(new[] { "Basic", "Basic", "Basic", "Basic", "Speedy" }, Types(Create(circle)));

        WaveDefinition three = NewWave(MosquitoType.Pregnant, MosquitoType.Speedy, MosquitoType.Baby);
        three.PositionProvider = three.gameObject.AddComponent<CirclePositionProvider>();
        ((CirclePositionProvider)three.PositionProvider).Count = 5;
        Assert.Equal(new[] { "Pregnant", "Speedy", "Baby", "Pregnant", "Pregnant" }, Types(Create(three)));

        WaveDefinition kept = NewWave(MosquitoType.Basic, MosquitoType.Speedy);
        kept.Mosquitos[0].DuplicateMosquitos = false;
        kept.PositionProvider = kept.gameObject.AddComponent<CirclePositionProvider>();
        ((CirclePositionProvider)kept.PositionProvider).Count = 5;
        // With DuplicateMosquitos false on the first entry, nothing is repeated, and only the two
        // listed insects are made despite the five slots.
        Assert.Equal(new[] { "Basic", "Speedy" }, Types(Create(kept)));

        WaveDefinition loose = NewWave(MosquitoType.Basic, MosquitoType.Speedy);
        // With no position provider, each listed entry gives one insect.
        Assert.Equal(new[] { "Basic", "Speedy" }, Types(Create(loose)));
    }

    [Fact]
    public void MosquitoOverrides_MultiplySpeedOnlyWhenEnabled()
    {
        WaveDefinition wave = NewWave(MosquitoType.Basic, MosquitoType.Basic, MosquitoType.Speedy);
        wave.ExternalFlyProviderIndex = -1;
        wave.Mosquitos[1].MosquitoOverride = new MosquitoOverride { Enabled = true, SpeedMultiplier = 2f };
        wave.GlobalOverride = new MosquitoOverride { Enabled = false, SpeedMultiplier = 3f };
        wave.AddMosquitoOverride(new MosquitoOverride { Enabled = false, SpeedMultiplier = 5f });

        InsectBase[] insects = Create(wave);

        // Disabled overrides are ignored: the global ×3 and the added ×5 leave the first Basic at
        // its template's 50–500. The enabled per-entry ×2 doubles the second Basic to 100–1000.
        Assert.Equal(new[] { 50, 500 }, new[] { Speed(insects[0]).MinimumValue, Speed(insects[0]).MaximumValue });
        Assert.Equal(new[] { 100, 1000 }, new[] { Speed(insects[1]).MinimumValue, Speed(insects[1]).MaximumValue });
        Assert.Equal(new[] { 200, 700 }, new[] { Speed(insects[2]).MinimumValue, Speed(insects[2]).MaximumValue });

        // Added after the wave exists, an override goes straight to every insect.
        wave.AddMosquitoOverride(new MosquitoOverride { Enabled = true, SpeedMultiplier = 0.5f });
        wave.AddMosquitoOverride(new MosquitoOverride { Enabled = false, SpeedMultiplier = 7f });

        // The enabled ×0.5 halves every existing insect: 25–250, 50–500 and 100–350. The disabled
        // ×7 changes nothing.
        Assert.Equal(new[] { 25, 250 }, new[] { Speed(insects[0]).MinimumValue, Speed(insects[0]).MaximumValue });
        Assert.Equal(new[] { 50, 500 }, new[] { Speed(insects[1]).MinimumValue, Speed(insects[1]).MaximumValue });
        Assert.Equal(new[] { 100, 350 }, new[] { Speed(insects[2]).MinimumValue, Speed(insects[2]).MaximumValue });

        // Added before, it is stored and applied when the wave is created.
        WaveDefinition early = NewWave(MosquitoType.Basic);
        early.ExternalFlyProviderIndex = -1;
        early.AddMosquitoOverride(new MosquitoOverride { Enabled = true, SpeedMultiplier = 2f });
        early.GlobalOverride = new MosquitoOverride { Enabled = true, SpeedMultiplier = 3f };
        InsectBase single = Create(early)[0];
        // The stored ×2 and the global ×3 both apply at creation: 50×6 = 300 and 500×6 = 3000.
        Assert.Equal(new[] { 300, 3000 }, new[] { Speed(single).MinimumValue, Speed(single).MaximumValue });
        // The wave's provider copies the first insect's ranges and narrows only its copy.
        WaveDefinition led = NewWave(MosquitoType.Basic);
        InsectBase first = Create(led)[0];
        led.AddMosquitoOverride(new MosquitoOverride { Enabled = true, SpeedMultiplier = 2f });
        Assert.Equal(new[] { 100, 1000 }, new[] { Speed(first).MinimumValue, Speed(first).MaximumValue });
        IntRandomizedValue waveSpeed = led.GetComponent<DefaultFlyBehaviourProvider>().SpeedRange;
        Assert.Equal(new[] { 400, 500 }, new[] { waveSpeed.MinimumValue, waveSpeed.MaximumValue });
        IntRandomizedValue template = Scene.Get().Mosquitos[0].GetComponent<DefaultFlyBehaviourProvider>().SpeedRange;
        // The scene's template keeps 50–500, so overrides only change the copies.
        Assert.Equal(new[] { 50, 500 }, new[] { template.MinimumValue, template.MaximumValue });
    }

    [Fact]
    public void WaveFollowers_ReadTheLeaderWithoutSteppingIt()
    {
        WaveDefinition wave = NewWave(MosquitoType.Basic, MosquitoType.Basic);
        InsectBase[] insects = Create(wave);
        var leader = wave.GetComponent<DefaultFlyBehaviourProvider>();
        Vector2 spawn = leader.Position, speed = leader.Speed;
        Vector2[] followers = insects.Select(i => i.FlyBehaviourProvider.Position).ToArray();
        // Reading the leader's and followers' positions leaves the leader's speed unchanged.
        Assert.Equal(speed, leader.Speed);
    }

    [Fact]
    public void TheTopScreenHoldsOnlyWhatIsUnderItsRoot()
    {
        GameObject monkey = Scene.Get().getMonkey().gameObject;
        GameScreen screen = Assets._Scripts.Infrastructure.Screen.ScreenManager.Instance.TopScreen;
        // The monkey sits under the top screen's root, while a new root-level object does not.
        Assert.True(screen.Contains(monkey));
        var elsewhere = new GameObject("Elsewhere");
        created.Add(elsewhere);
        Assert.False(screen.Contains(elsewhere));
    }

    [Fact]
    public void ExitTimeMultiplier_ScalesExitTimeAndReadsZeroAsOne()
    {
        WaveDefinition wave = NewWave(MosquitoType.Basic, MosquitoType.Speedy);
        // A multiplier of 0 is read as 1. Adding 1.5 gives 1.5, adding 0 leaves 1.5, and adding 2
        // gives 3.
        wave.ExitTimeMultiplier = 0f;
        wave.AddExitTimeMultiplier(1.5f);
        Assert.Equal(1.5f, wave.ExitTimeMultiplier);
        wave.AddExitTimeMultiplier(0f);
        Assert.Equal(1.5f, wave.ExitTimeMultiplier);
        wave.AddExitTimeMultiplier(2f);
        Assert.Equal(3f, wave.ExitTimeMultiplier);

        foreach (InsectBase insect in Create(wave))
        {
            // Both types end at 36–60, which is the checked template's 12–20 times 3. The template
            // itself stays at 12–20.
            Assert.Equal(36f, insect.ExitTime.MinimumValue, 3);
            Assert.Equal(60f, insect.ExitTime.MaximumValue, 3);
        }
        FloatRandomizedValue template = Scene.Get().Mosquitos[0].GetComponent<InsectBase>().ExitTime;
        Assert.Equal(new[] { 12f, 20f }, new[] { template.MinimumValue, template.MaximumValue });
    }

    [Fact]
    public void OverrideMosquitoTypes_SwapsByTheFirstMatchOnly()
    {
        WaveDefinition wave = NewWave(MosquitoType.Basic, MosquitoType.Speedy, MosquitoType.Pregnant, MosquitoType.Basic);
        wave.OverrideMosquitoTypes(new[]
        {
            new MosquitoTypeOverride { Overridable = MosquitoType.Basic, Override = MosquitoType.Speedy },
            new MosquitoTypeOverride { Overridable = MosquitoType.Basic, Override = MosquitoType.Baby },
            new MosquitoTypeOverride { Overridable = MosquitoType.Speedy, Override = MosquitoType.Armored },
        });

        // Each type is swapped by its first matching rule only, and results are not fed back into
        // the rules. Basic becomes Speedy, not Baby, and that new Speedy is not turned into
        // Armored, while the listed Speedy is.
        Assert.Equal(new[] { "Speedy", "Armored", "Pregnant", "Speedy" }, Types(Create(wave)));
    }

    static void AssertAt(float x, float y, Vector2 position)
    {
        // Compared to two decimal places.
        Assert.Equal(x, position.x, 2);
        Assert.Equal(y, position.y, 2);
    }

    [Fact]
    public void GridPositionProvider_CentresASquareAndRoundsCountsToSquares()
    {
        var grid = new GameObject("Test Grid").AddComponent<GridPositionProvider>();
        created.Add(grid.gameObject);
        grid.CountOnOneSide = 3;
        grid.DistanceBetweenInstects = 120;
        Assert.Equal(9, grid.GetTotalCount());
        // The 3 by 3 grid is centred on the origin. Index i sits at column i % 3 and row i / 3,
        // each offset by one step of 120; index 5 is column 2, row 1, giving (120, 0).
        AssertAt(-120, -120, grid.GetPosition(0));
        AssertAt(120, -120, grid.GetPosition(2));
        AssertAt(0, 0, grid.GetPosition(4));
        AssertAt(120, 0, grid.GetPosition(5));
        AssertAt(-120, 120, grid.GetPosition(6));
        AssertAt(120, 120, grid.GetPosition(8));

        grid.CountOnOneSide = 2;
        grid.DistanceBetweenInstects = 100;
        // With an even side the centre falls between slots, so two slots 100 apart sit at ±50.
        AssertAt(-50, -50, grid.GetPosition(0));
        AssertAt(50, 50, grid.GetPosition(3));

        // Counts are rounded to a side: 10 gives side 3 and only 9 slots, 7 gives 3 and 9 slots,
        // and 16 gives 4 and 16 slots.
        foreach (int[] c in new[] { new[] { 10, 3 }, new[] { 7, 3 }, new[] { 16, 4 } })
        {
            grid.SetTotalCount(c[0]);
            Assert.Equal(c[1], grid.CountOnOneSide);
            Assert.Equal(c[1] * c[1], grid.GetTotalCount());
        }
    }

    [Fact]
    public void CirclePositionProvider_PutsTheLastInTheCentreAndOverflowOnASecondRing()
    {
        var circle = new GameObject("Test Circle").AddComponent<CirclePositionProvider>();
        created.Add(circle.gameObject);
        circle.Radius = 100;
        circle.Center = true;
        circle.SetTotalCount(5);
        Assert.Equal(5, circle.GetTotalCount());
        // The first four slots go clockwise from the top of a ring of radius 100. With Center set,
        // the last counted slot, index 4, is the centre, and index 5, past the count, lands at
        // (200, 0) on a ring of twice the radius.
        AssertAt(0, 100, circle.GetPosition(0));
        AssertAt(100, 0, circle.GetPosition(1));
        AssertAt(0, -100, circle.GetPosition(2));
        AssertAt(-100, 0, circle.GetPosition(3));
        AssertAt(0, 0, circle.GetPosition(4));
        AssertAt(200, 0, circle.GetPosition(5));

        circle.Center = false;
        circle.SetTotalCount(4);
        AssertAt(0, 100, circle.GetPosition(0));
        AssertAt(-100, 0, circle.GetPosition(3));
        // Without Center, all four slots are on the ring, and index 4, past the count, lands at
        // (0, 200).
        AssertAt(0, 200, circle.GetPosition(4));
    }

    [Fact]
    public void RandomizedValues_IncludeBothEndsAndRoundWhenMultiplied()
    {
        var ints = new IntRandomizedValue(1, 3);
        // 300 draws from 1–3 turn up every value, so both ends are inclusive.
        int[] draws = Enumerable.Range(0, 300).Select(_ => ints.Random()).ToArray();
        Assert.Equal(new[] { 1, 2, 3 }, draws.Distinct().OrderBy(d => d).ToArray());

        ints = new IntRandomizedValue(7, 9);
        ints.Multiply(0.3f);
        // The products are rounded to whole numbers: 7×0.3 = 2.1 gives 2, and 9×0.3 = 2.7 gives 3.
        Assert.Equal(new[] { 2, 3 }, new[] { ints.MinimumValue, ints.MaximumValue });
        ints = new IntRandomizedValue(3, 5);
        ints.Multiply(0.5f);
        Assert.Equal(2, ints.MinimumValue);
        var floats = new FloatRandomizedValue(0.5f, 1f);
        floats.Multiply(3f);
        Assert.Equal(new[] { 1.5f, 3f }, new[] { floats.MinimumValue, floats.MaximumValue });

        // Only a range with both ends at 0 counts as empty.
        Assert.True(new IntRandomizedValue(0, 0).IsEmpty());
        Assert.False(new IntRandomizedValue(0, 1).IsEmpty());
        Assert.False(new IntRandomizedValue(1, 0).IsEmpty());
    }

    [Fact]
    public void PausableWaitForSeconds_CountsOnlyUnpausedTime()
    {
        try
        {
            // The wait stays non-null while it waits and turns null when done. Only the 15 and 3
            // unpaused frames, plus those in the final loop, are counted; the 60 paused frames are
            // not.
            var wait = new PausableWaitForSeconds(1f, 0.1f);
            int unpaused = 0;
            for (int i = 0; i < 15; i++, unpaused++)
            {
                Assert.NotNull(wait.GetYieldInstruction());
                Player.Step();
            }
            PauseHelper.IsPaused = true;
            for (int i = 0; i < 60; i++)
            {
                Assert.NotNull(wait.GetYieldInstruction());
                Player.Step();
            }
            PauseHelper.IsPaused = false;
            for (int i = 0; i < 3; i++, unpaused++)
            {
                Assert.NotNull(wait.GetYieldInstruction());
                Player.Step();
            }
            // The cap of 300 frames ends the loop if the wait never finishes.
            while (wait.GetYieldInstruction() != null && unpaused < 300)
            {
                Player.Step();
                unpaused++;
            }
            // The unpaused frames must add up to between 1 and 1.15 seconds, so the 60 paused
            // frames cannot have counted.
            Assert.InRange(unpaused * Player.FrameTime, 1f, 1.15f);
            Assert.Null(wait.GetYieldInstruction());
        }
        finally
        {
            PauseHelper.IsPaused = false;
        }
    }

    [Fact]
    public void TryPurchaseGame_UnlocksAsPendingThenSettlesOnTheBillingAnswer()
    {
        SceneReferences scene = Scene.Get();
        Settings settings = scene.Settings;
        bool unlockAll = settings.UnlockAllLevels, pending = settings.UnlockPending, ads = settings.AdsEnabled;
        bool failedLater = settings.ShowFailedErrorLater, cancelLater = settings.ShowCancelErrorLater;
        try
        {
            Assert.True(scene.TitleMenu.gameObject.active);
            Assert.False(scene.Overlay.isShown());

            // The purchase unlocks everything and turns ads off at once, with UnlockPending set
            // until the billing answer comes.
            scene.tryPurchaseGame();
            Assert.True(settings.UnlockAllLevels);
            Assert.True(settings.UnlockPending);
            Assert.False(settings.AdsEnabled);

            // With GoogleIAB.Paid false, the answer in the next frame is a failure. The unlock and
            // ads are reverted, and the unlock overlay shows with its failure line.
            Player.Step();
            Assert.False(settings.UnlockAllLevels);
            Assert.False(settings.UnlockPending);
            Assert.True(settings.AdsEnabled);
            Assert.True(scene.Overlay.isShown());
            Assert.Equal(OverlayType.Unlock, scene.Overlay.getType());
            Assert.True(scene.Overlay.UnlockFailedText.activeSelf);
            scene.Overlay.Hide(null);
            Assert.False(scene.Overlay.isShown());
            // The failure line shows once, not on the next unlock offer.
            scene.Overlay.Show(_ => { }, OverlayType.Unlock);
            Assert.False(scene.Overlay.UnlockFailedText.activeSelf);
            scene.Overlay.Hide(null);

            GoogleIAB.Paid = true;
            scene.tryPurchaseGame();
            Assert.True(settings.UnlockPending);
            // With Paid true, the next frame keeps the unlock, clears the pending flag and shows
            // no overlay.
            Player.Step();
            Assert.True(settings.UnlockAllLevels);
            Assert.False(settings.UnlockPending);
            Assert.False(settings.AdsEnabled);
            Assert.False(scene.Overlay.isShown());
        }
        finally
        {
            GoogleIAB.Paid = false;
            // The scene is shared with other tests, so the overlay, every changed setting and the
            // unlock menus are put back and saved.
            if (scene.Overlay.isShown())
            {
                scene.Overlay.Hide(null);
            }
            settings.UnlockAllLevels = unlockAll;
            settings.UnlockPending = pending;
            settings.AdsEnabled = ads;
            settings.ShowFailedErrorLater = failedLater;
            settings.ShowCancelErrorLater = cancelLater;
            settings.Save();
            scene.refreshUnlockMenuElements();
        }
    }
}
