/// <summary>
/// ステージ関連で固定に定義されるものへの操作をする.
/// </summary>
static class StageHelper
{
	/// <summary>
	/// 判定するステージのレベル名を返す
	/// </summary>
	public static string LevelName (int world, int level)
	{
		// World 0 names come from the zero-based level (level 0 gives "LEVEL 1"); other worlds
		// index a fixed name list.
		if (world == 0)
		{
			return string.Format ("LEVEL {0}", level + 1);
		}
		return LuminousWorldConstant.LuminousLevelNameList[level];
	}
}
