// The LUMINOUS world's levels: their names and count (the last is LIGHTISE).
public static class LuminousWorldConstant
{
	public static readonly string[] LuminousLevelNameList =
	{
		"DAWN",
		"GLOW",
		"SPARK",
		"PRISM",
		"AURORA",
		"HALO",
		"NOVA",
		"RADIANCE",
		"ZENITH",
		"LIGHTISE"
	};

	/// <summary>
	/// Follows the list, so adding a name changes both counts.
	/// </summary>
	public static readonly int CountOfLevels = LuminousLevelNameList.Length;

	/// <summary>
	/// The highest valid level index: 9 with 10 names.
	/// </summary>
	public static readonly int MaxOfLevel = CountOfLevels - 1;
}
