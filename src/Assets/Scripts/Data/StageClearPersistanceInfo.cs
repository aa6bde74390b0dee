/*
 * Records which stages are cleared and which levels are unlocked, as (world, level, stage) and
 * (world, level) lists loaded lazily from encrypted player prefs. ClearStage adds a stage once and
 * unlocks the next level when enough distinct stages of a level are cleared; the query methods
 * scan these lists. Changes stay in memory until Save.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class StageClearPersistanceInfo
{
	static StageClearPersistanceInfo instance;

	static readonly string SaveKey = "StageClearPersistanceInfo.Singleton";

	/// <summary>
	/// ClearStage checks EqualInfo before adding, so each triple appears once and the counts below
	/// are distinct stages.
	/// </summary>
	[SerializeField]
	List<StageClearInfo> stageClearInfoList = new List<StageClearInfo> ();

	[SerializeField]
	List<LevelUnlockInfo> levelUnlockInfoList = new List<LevelUnlockInfo> ();

	[Serializable]
	public class StageClearInfo
	{
		[SerializeField]
		int w;

		public int World { get { return w; } }

		[SerializeField]
		int l;

		public int Level { get { return l; } }

		[SerializeField]
		int s;

		public int Stage { get { return s; } }

		public StageClearInfo (int world, int level, int stage)
		{
			w = world;
			l = level;
			s = stage;
		}

		public override string ToString ()
		{
			return string.Format ("World: {0}, Level: {1}, Stage: {2}", World, Level, Stage);
		}

		public bool EqualInfo (StageClearInfo info)
		{
			return World == info.World && Level == info.Level && Stage == info.Stage;
		}
	}

	[Serializable]
	public class LevelUnlockInfo
	{
		[SerializeField]
		int w;

		public int World { get { return w; } }

		[SerializeField]
		int l;

		public int Level { get { return l; } }

		public LevelUnlockInfo (int world, int level)
		{
			w = world; 
			l = level;
		}

		public override string ToString ()
		{
			return string.Format ("World: {0}, Level: {1}", World, Level);
		}

		public bool EqualInfo (LevelUnlockInfo info)
		{
			return World == info.World && Level == info.Level;
		}
	}

	StageClearPersistanceInfo ()
	{
	}

	public static StageClearPersistanceInfo Instance {
		get {
			if (instance != null)
				return instance;

			// A read that throws or returns null falls back to an empty object, so Instance never
			// returns null.
			try {
				instance = PlayerPrefsSerializer.GetEncryptData<StageClearPersistanceInfo> (SaveKey);
			} catch (Exception) {
			} finally {
				if (instance == null) {
					instance = new StageClearPersistanceInfo ();
				}
			}
			return instance;
		}
	}

	public void ClearStage (int world, int level, int stage)
	{
		StageClearInfo newInfo = new StageClearInfo (world, level, stage);

		bool exist = stageClearInfoList.Any (info => info.EqualInfo (newInfo));
		if (!exist) {
			stageClearInfoList.Add (newInfo);
		}

		// At 25 distinct cleared stages the next level of the same world unlocks; the 25th stage
		// of world 1, level 2 unlocks (1, 3). Later clears call UnlockLevel again, which ignores
		// the duplicate.
		if (ClearCountOfLevel (world, level) >= 25) {
			UnlockLevel (world, level + 1);
		}
	}

	public bool IsClearStage (int world, int level, int stage)
	{
		StageClearInfo newInfo = new StageClearInfo (world, level, stage);

		return stageClearInfoList.Any (info => info.EqualInfo (newInfo));
	}

	public void UnlockLevel (int world, int level)
	{
		LevelUnlockInfo newInfo = new LevelUnlockInfo (world, level);

		bool exist = levelUnlockInfoList.Any (info => info.EqualInfo (newInfo));
		if (!exist) {
			levelUnlockInfoList.Add (newInfo);
		}
	}

	public bool IsUnlockLevel (int world, int level)
	{
		LevelUnlockInfo newInfo = new LevelUnlockInfo (world, level);

		bool exist = levelUnlockInfoList.Any (info => info.EqualInfo (newInfo));

		return exist;
	}

	public int ClearCountOfLevel (int world, int level)
	{
		return stageClearInfoList.Count (info => info.World == world && info.Level == level);
	}

	public int ClearCountOfWorld (int world)
	{
		return stageClearInfoList.Count (info => info.World == world);
	}

	public int ClearCountOfAll ()
	{
		// Sums only worlds 0 and 1.
		return ClearCountOfWorld (0) + ClearCountOfWorld (1);
	}

	public int MaxClearStageOfLevel (int world, int level)
	{
		if (stageClearInfoList.Count == 0)
			return 0;

		// Without a match the method returns 0, since Max would throw on an empty sequence.
		bool existMaxClearStage = stageClearInfoList.Any (info => info.World == world && info.Level == level);
		if (existMaxClearStage) {
			return stageClearInfoList.Where (info => info.World == world && info.Level == level).Max (info => info.Stage);
		} else {
			return 0;
		}
	}

	public void Save (bool withApply = false)
	{
		// Stores this object under SaveKey; withApply also flushes.
		PlayerPrefsSerializer.SetEncryptData (SaveKey, this);
		if (withApply)
			PlayerPrefsSerializer.Save ();
	}

	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public void DeleteSaveData ()
	{
		// Calls compile away outside the editor; the cached instance survives until ClearInstance.
		Belravio.CryptPlayerPrefs.DeleteKey (SaveKey);
	}

	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public void ClearInstance ()
	{
		instance = null;
	}
}
