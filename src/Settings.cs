/*
 * Stores a settings record (audio and unlock flags plus win/lose statistics for kids and adult
 * modes) as ASCII XML under one key, through a swappable string store. Statistics form a tree:
 * defaults build six levels of fifteen stages each, and UpdateStatistics rebuilds each level's
 * totals by summing its stages. Settings.Load reads the key, or builds defaults when the key is
 * absent or fails to parse. VersionUpgrade copies a version-0 single statistics tree into both
 * mode trees. All storage goes through the static saver: PlayerPrefs by default, or plain files
 * with TestPrefsSaver.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Text;

/// <summary>
/// Tracks unlock progress as a single (level, stage) frontier plus per-level statistics.
/// </summary>
[Serializable]
public class GameStatistics
{
	public int UnlockLevelIndex;
	public int UnlockStageIndex;
	public LevelStatistics[] LevelStatistics;

	public GameStatistics()
	{
	}

	public void CopyFrom(GameStatistics gameStatistics)
	{
		UnlockLevelIndex = gameStatistics.UnlockLevelIndex;
		UnlockStageIndex = gameStatistics.UnlockStageIndex;
		// The array grows to at least six entries and is never shrunk. Source entries that are
		// null leave the matching target entry untouched.
		if (LevelStatistics.Length < 6) LevelStatistics = new LevelStatistics[6];
		for (int i = 0; i < LevelStatistics.Length; i++)
		{
			if (gameStatistics.LevelStatistics != null && gameStatistics.LevelStatistics[i] != null)
			{
				if (LevelStatistics[i] == null) LevelStatistics[i] = new LevelStatistics();
				LevelStatistics[i].CopyFrom(gameStatistics.LevelStatistics[i]);
			}
		}
	}

	public void SetDefaults()
	{
		UnlockLevelIndex = 0;
		UnlockStageIndex = 0;
		LevelStatistics = new LevelStatistics[6];
		for (int i = 0; i < LevelStatistics.Length; i++)
		{
			LevelStatistics[i] = new LevelStatistics();
			LevelStatistics[i].SetDefaults(i);
		}
	}
	
	/// <summary>
	/// Advances the frontier only when the completed stage is the frontier itself; replaying an
	/// earlier stage changes nothing. Example with 15 stages: finishing level 0, stage 14 moves to
	/// level 1, stage 0. Finishing the last stage of the last level leaves the frontier where it
	/// is.
	/// </summary>
	public void UnlockNextStageIf(int level, int stage)
	{
		if (level == UnlockLevelIndex && stage == UnlockStageIndex)
		{
			int count = LevelStatistics[UnlockLevelIndex].StageStatistics.Length;
			if (UnlockStageIndex < count - 1)
			{
				UnlockStageIndex++;
			}
			else if (UnlockLevelIndex < LevelStatistics.Length - 1)
			{
				UnlockStageIndex = 0;
				UnlockLevelIndex++;
			}
		}
	}
}

[Serializable]
public class LevelStatistics : Statistics
{
	public int LevelIndex;
	public StageStatistics[] StageStatistics;

	public LevelStatistics()
	{
	}

	public void CopyFrom(LevelStatistics levelStatistics)
	{
		base.CopyFrom(levelStatistics);
		LevelIndex = levelStatistics.LevelIndex;
		// A new fifteen-slot array replaces the old one, so slots that are null in the source stay
		// null here.
		StageStatistics = new StageStatistics[15];
		for (int i = 0; i < StageStatistics.Length; i++)
		{
			if (levelStatistics.StageStatistics != null && levelStatistics.StageStatistics[i] != null)
			{
				StageStatistics[i] = new StageStatistics();
				StageStatistics[i].CopyFrom(levelStatistics.StageStatistics[i]);
			}
		}
	}

	public void SetDefaults(int levelIndex)
	{
		// Calls the base Statistics.SetDefaults, which creates fresh Win and Lose counters before
		// the stages are built.
		SetDefaults();
		LevelIndex = levelIndex;
		StageStatistics = new StageStatistics[15];
		for (int i = 0; i < StageStatistics.Length; i++)
		{
			StageStatistics[i] = new StageStatistics();
			StageStatistics[i].SetDefaults(levelIndex, i);
		}
	}
}

[Serializable]
public class StageStatistics : Statistics
{
	public int StageIndex;

	public StageStatistics()
	{
	}

	public void SetDefaults(int levelIndex, int stageIndex)
	{
		SetDefaults();
		StageIndex = stageIndex;
	}

	public void CopyFrom(StageStatistics stageStatistics)
	{
		base.CopyFrom(stageStatistics);
		StageIndex = stageStatistics.StageIndex;
	}
}

[Serializable]
public class Statistics 
{
	public Counters Win;
	public Counters Lose;
	
	public Statistics()
	{
	}

	public void SetDefaults()
	{
		Win = new Counters();
		Lose = new Counters();
	}

	public void IncrementBy(Statistics other)
	{
		Win.IncrementBy(other.Win);
		Lose.IncrementBy(other.Lose);
	}

	public void Clear()
	{
		Win.Clear();
		Lose.Clear();
	}

	public void CopyFrom(Statistics stats)
	{
		Win = new Counters();
		Lose = new Counters();
		// Adds the source's Win and Lose onto freshly created, cleared counters, then assigns
		// MaxStars from the source directly.
		Win.Clear();
		Lose.Clear();
		IncrementBy(stats);
		Win.MaxStars = stats.Win.MaxStars;
		Lose.MaxStars = stats.Lose.MaxStars;
	}
}

public class Prefs
{
	/// <summary>
	/// The writer is closed before stream.ToArray so that buffered XML is flushed into the stream.
	/// ToArray still works after the MemoryStream itself has been closed.
	/// </summary>
	public static void Save<T>(string name, T instance, IPrefsSaver saver)
	{
		var formatter = new XmlSerializer(typeof(T));
		using (MemoryStream stream = new MemoryStream())
		{
			using (TextWriter writer = new StreamWriter(stream, Encoding.ASCII))
			{
				formatter.Serialize(writer, instance);
				writer.Close();
			}
			string data = Encoding.ASCII.GetString(stream.ToArray());
			saver.Save(name, data);
		}
	}

	/// <summary>
	/// Returns null when the key is absent, so callers can tell "never saved" apart from a stored
	/// record. Malformed data makes Deserialize throw.
	/// </summary>
	public static T Load<T>(string name, IPrefsSaver saver) where T : class
	{
		if (!saver.HasKey(name))
		{
			return null;
		}
		var formatter = new XmlSerializer(typeof(T));
		T result;
		using (MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes(saver.Load(name))))
		{
			using (TextReader reader = new StreamReader(stream, Encoding.ASCII))
			{
				result = (T)formatter.Deserialize(reader);
				reader.Close();
			}
		}
		return result;
	}
}

[Serializable]
public class Settings
{
	private const string SettingsKey = "Settings";

	/// <summary>
	/// XmlIgnore fields are not stored, so they return to false after every load. For example,
	/// GameStatsCombined serves the adult statistics until isKidsMode is set again.
	/// </summary>
	[XmlIgnore]
	public bool EnableAllStages;
	[XmlIgnore]
	public bool AutoSplat;
	[XmlIgnore]
	public bool AutoNext;
	[XmlIgnore]
	public bool ForceWin;
	[XmlIgnore]
	public bool isKidsMode;
	[XmlIgnore]
	public bool isKidsModeAsked;

	public bool UnlockAllLevels;
	public bool UnlockPending;
	public bool AllAudio = true;
	public bool Music = true;
	public bool FlySound = true;
	public bool SlapSound = true;
	public bool UISound = true;
	public bool AdsEnabled;
	public bool[] hasSeenMosquito = new bool[8];

	public int Version;
	public bool ShowCancelErrorLater;
	public bool ShowFailedErrorLater;
	public GameStatistics GameStatistics;
	public GameStatistics KidsGameStatistics;
	public GameStatistics AdultGameStatistics;

	public GameStatistics GameStatsCombined
	{
		get { return isKidsMode ? KidsGameStatistics : AdultGameStatistics; }
	}

	/// <summary>
	/// Static and replaceable, so tests can point it at TestPrefsSaver before calling Load or Save.
	/// </summary>
	public static IPrefsSaver saver = new Unity3DSaver();

	/// <summary>
	/// Runs only at Version 0. It fills in any missing mode trees and copies the legacy
	/// GameStatistics into both, then sets Version to 1 so later calls do nothing.
	/// </summary>
	public void VersionUpgrade()
	{
		if (Version == 0)
		{
			if (KidsGameStatistics == null)
			{
				KidsGameStatistics = new GameStatistics();
				KidsGameStatistics.SetDefaults();
			}
			if (AdultGameStatistics == null)
			{
				AdultGameStatistics = new GameStatistics();
				AdultGameStatistics.SetDefaults();
			}
			if (GameStatistics != null)
			{
				KidsGameStatistics.CopyFrom(GameStatistics);
				AdultGameStatistics.CopyFrom(GameStatistics);
			}
			Version = 1;
		}
	}

	public void PatchAfterLoad()
	{
		
	}

	public Settings SetDefaults()
	{
		GameStatistics = new GameStatistics();
		KidsGameStatistics = new GameStatistics();
		AdultGameStatistics = new GameStatistics();
		GameStatistics.SetDefaults();
		KidsGameStatistics.SetDefaults();
		AdultGameStatistics.SetDefaults();
		return this;
	}

	public void Save()
	{
		Prefs.Save<Settings>(SettingsKey, this, saver);
	}
	
	/// <summary>
	/// Any exception from reading or parsing is logged, and a default record is returned instead,
	/// so callers always get a usable Settings.
	/// </summary>
	public static Settings Load()
	{
		try
		{
			Settings settings = Prefs.Load<Settings>(SettingsKey, saver) ?? (new Settings().SetDefaults());
			return settings;
		}
		catch (Exception e)
		{
			DebugX.LogError("LOAD ERROR");
			DebugX.LogError(e);
			Settings settings = new Settings().SetDefaults();
			return settings;
		}
	}
	
	public void Clear()
	{
		PlayerPrefs.DeleteKey(SettingsKey);
	}

	/// <summary>
	/// Rebuilds only the active mode's level totals by clearing each level and adding every stage's
	/// counters to it, then saves the whole record.
	/// </summary>
	public void UpdateStatistics()
	{
		foreach (var levelStatistics in GameStatsCombined.LevelStatistics)
		{
			levelStatistics.Clear();
			foreach (var stageStatistics in levelStatistics.StageStatistics)
			{
				levelStatistics.IncrementBy(stageStatistics);
			}
		}
		Prefs.Save(SettingsKey, this, saver);
	}
}

public class Unity3DSaver : IPrefsSaver
{
	public bool HasKey(string name)
	{
		return PlayerPrefs.HasKey(name);
	}
	public void Save(string name, string data)
	{
		PlayerPrefs.SetString(name, data);
	}
	public string Load(string name)
	{
		return PlayerPrefs.GetString(name);
	}
}

/// <summary>
/// Uses the key name as a file path. Save replaces any existing file with the new text.
/// </summary>
class TestPrefsSaver : IPrefsSaver
{
	public bool HasKey(string name)
	{
		return File.Exists(name);
	}
	public void Save(string name, string data)
	{
		if (File.Exists(name))
		{
			File.Delete(name);
		}
		File.WriteAllText(name, data);
	}
	public string Load(string name)
	{
		return File.ReadAllText(name);
	}
}
