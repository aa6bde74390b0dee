// Fixed numbers of the game: the stages that give a hint point or ask for a review, the level counts.
namespace Main.Game
{
    public static class Constants
    {
        /// <summary> 0-based stage numbers (of a 50-stage level) whose first clear gives a hint point </summary>
        public static readonly int[] HintStage = { 2, 12, 22, 32, 42 };

        /// <summary> 0-based stage numbers (of a 50-stage level) whose clear asks for a review </summary>
        public static readonly int[] CheckPointStage = { 5, 15, 25, 35, 45 };

        public static readonly int MaxLevelNumberLuminous = LuminousWorldConstant.CountOfLevels;

        public static readonly int DefaultHintItemCount = ItemPersistanceInfo.DefaultHintCount;
    }
}
