/*
 * Level 0 is always playable and any world-0 level is playable with the complete pack; otherwise
 * an unlock item or a clear-earned unlock is needed.
 */
using UnityEngine;

public static class PersistanceInfoHelper
{
	public static bool CanPlayLevel (int world, int level)
	{
		if (level == 0)
			return true;
		
		ItemPersistanceInfo itemInfo = ItemPersistanceInfo.Instance;
		if (world == 0 && itemInfo.HasCompletePackItem)
			return true;

		bool unlockedByItem = itemInfo.HasLevelUnLockItem (world, level);
		bool unlockedByClear = StageClearPersistanceInfo.Instance.IsUnlockLevel (world, level);
		return unlockedByItem || unlockedByClear;
	}
}
