/*
 * Copies the player's progress from the legacy SaveData singleton into the item, stage-clear and
 * application persistence stores. All data is read into those stores first; the three stores are
 * saved and PlayerPrefs is flushed only at the end.
 */
using OneLine;

public static class SaveDataMigrateCommand
{
	public static void Execute ()
	{
		var saveData = Main.Data.SaveData.Instance;
		var itemInfo = ItemPersistanceInfo.Instance;
		var stageInfo = StageClearPersistanceInfo.Instance;
		var appInfo = ApplicationPersistanceInfo.Instance;
		
		itemInfo.MigrateHintItem (saveData.HintItemCount);
		if (saveData.HasRemoveAdsItem)
		{
			itemInfo.AddRemoveAdsItem ();
		}
		var areaUnlockInfo = saveData.areaUnlockInfo;
		for (var i = 0; i < areaUnlockInfo.Length; i++)
		{
			if (areaUnlockInfo [i])
			{
				// Every legacy area maps to world 0, and the area index becomes the level index to
				// unlock.
				stageInfo.UnlockLevel (0, i);
			}
		}
		var updateInfos = saveData.UpdateInfoHistory;
		if (saveData.UpdateInfoHistory.Count > 0)
		{
			for (var i = 0; i < updateInfos.Count; i++)
			{
				appInfo.AddUpdateHistory (updateInfos [i]);
			}
		}
		appInfo.SoundEnable = saveData.soundOnFlag;
		appInfo.StoreReviewDone = saveData.reviewFlag;
		if (saveData.IsTutorialNormalFinished)
		{
			appInfo.AddTutorialHistory (TutorialType.Normal);
		}
		if (saveData.IsTutorialOneWayFinished)
		{
			appInfo.AddTutorialHistory (TutorialType.OneWay);
		}
		if (saveData.IsTutorialMultiLineFinished)
		{
			appInfo.AddTutorialHistory (TutorialType.MultiLine);
		}
		// Covers 10 areas with 50 stages each, and copies a clear only where the area's legacy
		// list contains that stage number.
		for (var i = 0; i < 10; i++)
		{
			for (var j = 0; j < 50; j++)
			{
				if(!saveData.IsStageClear (i, j)) continue;
				stageInfo.ClearStage (0, i, j);
			}
		}
		
		itemInfo.Save (false);
		stageInfo.Save (false);
		appInfo.Save (false);

		// Writes the PlayerPrefs changes made by the three Save calls above to disk.
		UnityEngine.PlayerPrefs.Save ();
	}
}
