/*
 * Records attribution results, a set of attribution events, the first-boot time and per-day logs
 * of stage starts, clears and hint uses, and answers daily counts from those logs. The single
 * instance is loaded lazily from player prefs through a Memento of public fields, and Save writes
 * it back the same way. Each log entry stores a day index counted from first boot, so
 * SaveFirstBootTimeIfNotExist needs to run before records are added; DeletePreviousDayRecord trims
 * older days. Changes to the two attribution strings are pushed by name to subscribers of
 * OnPropertyChangeAsObservable.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using Message = UniRx.Unit;
using System;

[Serializable]
public class MetricsPersistanceInfo
{
	static MetricsPersistanceInfo instance = null;
	static readonly string SerializerSaveKey = "MetricsPersistanceInfo.Singleton";

	/// <summary>
	/// Receives a property name only when a setter stores a different value; assigning the same
	/// string emits nothing.
	/// </summary>
	readonly ISubject<string> OnPropertyChange = new Subject<string>();

	string appsFlyerMediaSource;
	string appsFlyerStatus;

	public string AppsFlyerMediaSource {
		get { return appsFlyerMediaSource; }
		set {
			if (appsFlyerMediaSource == value) return;
			appsFlyerMediaSource = value;

			OnPropertyChange.OnNext ("AppsFlyerMediaSource");
		}
	}

	public string AppsFlyerStatus {
		get { return appsFlyerStatus; }
		set {
			if (appsFlyerStatus == value) return;
			appsFlyerStatus = value;

			OnPropertyChange.OnNext ("AppsFlyerStatus");
		}
	}

	/// <summary>
	/// AddRecord keeps each event at most once, compared with Equals.
	/// </summary>
	List<AppsFlyerEvent> recordSet = new List<AppsFlyerEvent> ();

	/// <summary>
	/// -1 marks a first boot not yet recorded; SaveFirstBootTimeIfNotExist tests for any negative
	/// value.
	/// </summary>
	double firstBootUnixTimeSec = -1;
	public double FirstBootUnixTimeSec { get { return firstBootUnixTimeSec; } }

	List<StageTrackingRecord> stageStartRecordList = new List<StageTrackingRecord> ();
	List<StageTrackingRecord> stageClearRecordList = new List<StageTrackingRecord> ();
	List<StageTrackingRecord> useHintRecordList = new List<StageTrackingRecord> ();

	MetricsPersistanceInfo ()
	{
	}

	public static MetricsPersistanceInfo Instance {
		get {
			if (instance == null) {
				// A read that throws, or a null memento whose RestoreFromMemento call then throws,
				// is swallowed, and finally falls back to a new object, so Instance never returns
				// null.
				try {
					Memento memento = PlayerPrefsSerializer.GetData<Memento> (SerializerSaveKey);
					instance = memento.RestoreFromMemento ();
				} catch (Exception) {
				} finally {
					if (instance == null) {
						instance = new MetricsPersistanceInfo ();
					}
				}
			}
			return instance;
		}
	}

	public void Save ()
	{
		Memento memento = Memento.CreateMemento (this);
		PlayerPrefsSerializer.SetData<Memento> (SerializerSaveKey, memento);
	}

	public bool ExistRecord (AppsFlyerEvent appsFlyerEvent)
	{
		return recordSet.Any (element => element.Equals (appsFlyerEvent));
	}

	public void AddRecord (AppsFlyerEvent appsFlyerEvent)
	{
		if (ExistRecord (appsFlyerEvent))
			return;

		recordSet.Add (appsFlyerEvent);
	}

	public void SaveFirstBootTimeIfNotExist (DateTime utcNow)
	{
		// The time is set once and saved at once, so the day index survives a restart; later calls
		// change nothing.
		if (FirstBootUnixTimeSec < 0) {
			firstBootUnixTimeSec = utcNow.ToUnixTimeSec ();
			Save ();
		}
	}

	[Serializable]
	public class StageTrackingRecord
	{
		[SerializeField]
		int d;
		public int Day { get { return d; } }

		[SerializeField]
		int w;
		public int World { get { return w; } }

		[SerializeField]
		int l;
		public int Level { get { return l; } }

		[SerializeField]
		int s;
		public int Stage { get { return s; } }

		public StageTrackingRecord (int day, int world, int level, int stage)
		{
			d = day;
			w = world;
			l = level;
			s = stage;
		}
	}

	public void AddStageStartRecord (DateTime utcNow, int world, int level, int stage)
	{
		int day = GetDayCountFromFirstBoot (utcNow);
		stageStartRecordList.Add (new StageTrackingRecord (day, world, level, stage));
	}

	public void AddStageClearRecord (DateTime utcNow, int world, int level, int stage)
	{
		int day = GetDayCountFromFirstBoot (utcNow);
		stageClearRecordList.Add (new StageTrackingRecord (day, world, level, stage));
	}

	public void AddUseHintRecord (DateTime utcNow, int world, int level, int stage)
	{
		int day = GetDayCountFromFirstBoot (utcNow);
		useHintRecordList.Add (new StageTrackingRecord (day, world, level, stage));
	}

	public int StageStartCountOfDay (int dayCountFromBoot)
	{
		if (stageStartRecordList.Count == 0)
			return 0;

		return stageStartRecordList.Count (record => record.Day == dayCountFromBoot);
	}

	public int StageClearCountOfDay (int dayCountFromBoot)
	{
		if (stageClearRecordList.Count == 0)
			return 0;
		
		return stageClearRecordList.Count (record => record.Day == dayCountFromBoot);
	}

	public int UseHintCountOfDay (int dayCountFromBoot)
	{
		if (useHintRecordList.Count == 0)
			return 0;
		
		return useHintRecordList.Count (record => record.Day == dayCountFromBoot);
	}

	public int GetDayCountFromFirstBoot (DateTime utcNow)
	{
		// Counts whole days since first boot, truncated. With first boot at 1000 s and now at
		// 91000 s, 90000 / 86400 ≈ 1.04 gives day 1. A clock earlier than first boot gives 0, and
		// while the -1 sentinel is set the count runs from about the Unix epoch.
		double nowInSec = utcNow.ToUnixTimeSec ();

		double diffInSec = nowInSec - FirstBootUnixTimeSec;
		if (diffInSec < 0)
			return 0;
		
		return (int)(diffInSec / 60 / 60 / 24);
	}

	public void DeletePreviousDayRecord (int dayCountFromBoot)
	{
		// Keeps records on or after the given day: passing 3 drops days 0 to 2. Each list is
		// replaced with a new one.
		stageStartRecordList = stageStartRecordList.Where (record => dayCountFromBoot <= record.Day).ToList ();
		stageClearRecordList = stageClearRecordList.Where (record => dayCountFromBoot <= record.Day).ToList ();
		useHintRecordList = useHintRecordList.Where (record => dayCountFromBoot <= record.Day).ToList ();
	}

	public IObservable<string> OnPropertyChangeAsObservable ()
	{
		return OnPropertyChange;
	}

	public string ConversionValue ()
	{
		// Organic status returns the organic constant and non-organic returns the media source.
		// Any other status, including null before attribution arrives, returns an empty string.
		if (AppsFlyerStatus == AppsFlyerStatusConst.Organic) {
			return AppsFlyerStatusConst.Organic;

		} else if (AppsFlyerStatus == AppsFlyerStatusConst.NonOrganic) {
			return AppsFlyerMediaSource;

		} else {
			return string.Empty;
		}
	}

	public override string ToString ()
	{
		return string.Format ("AppsFlyerMediaSource: {0}, AppsFlyerStatus: {1}", AppsFlyerMediaSource, AppsFlyerStatus);
	}

	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public void DeleteSaveData ()
	{
		// Deletes the key straight from Unity's PlayerPrefs; the cached instance is unaffected
		// until ClearInstance runs.
		PlayerPrefs.DeleteKey (SerializerSaveKey);
	}

	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public void ClearInstance ()
	{
		instance = null;
	}

	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	public void AddBootDayCount ()
	{
		TimeSpan oneDay = new TimeSpan (days: 1, hours: 0, minutes: 0, seconds: 0);
		// Moves first boot back 86400 s, so every later day index rises by one. The change is not
		// saved here. A -1 sentinel stays negative, so SaveFirstBootTimeIfNotExist would still
		// overwrite it.
		firstBootUnixTimeSec -= oneDay.TotalSeconds;
	}

	/// <summary>
	/// Public fields let the serializer store state the outer class keeps private. Both methods
	/// assign the list references, so a memento and its instance share the same list objects.
	/// </summary>
	[Serializable]
	public class Memento
	{
		public string appsFlyerMediaSource;
		public string appsFlyerStatus;

		public List<AppsFlyerEvent> recordSet;

		public double fitstBootUnixTimeSec;
		public List<StageTrackingRecord> stageStartRecordList;
		public List<StageTrackingRecord> stageClearRecordList;
		public List<StageTrackingRecord> useHintRecordList;

		public static Memento CreateMemento (MetricsPersistanceInfo info)
		{
			return new Memento () {
				appsFlyerMediaSource = info.appsFlyerMediaSource,
				appsFlyerStatus = info.appsFlyerStatus,
				recordSet = info.recordSet,
				fitstBootUnixTimeSec = info.firstBootUnixTimeSec,
				stageStartRecordList = info.stageStartRecordList,
				stageClearRecordList = info.stageClearRecordList,
				useHintRecordList = info.useHintRecordList
			};
		}

		public MetricsPersistanceInfo RestoreFromMemento ()
		{
			// The new object gets its own subject, so subscriptions on an earlier instance do not
			// carry over.
			return new MetricsPersistanceInfo () {
				appsFlyerMediaSource = appsFlyerMediaSource,
				appsFlyerStatus = appsFlyerStatus,
				firstBootUnixTimeSec = fitstBootUnixTimeSec,
				recordSet = recordSet,
				stageStartRecordList = stageStartRecordList,
				stageClearRecordList = stageClearRecordList,
				useHintRecordList = useHintRecordList
			};
		}
	}
}
