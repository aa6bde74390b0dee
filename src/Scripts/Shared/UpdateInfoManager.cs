/*
 * Records the current bundle version in the stored update history. On the first launch it only
 * records the version; a version not seen before counts as an update, which grants 5 hint items
 * and shows a thanks dialog.
 */
using Main.Game;

using OneLine;

public static class UpdateInfoManager
{
    public static void Execute()
    {
        var info = ApplicationPersistanceInfo.Instance;

        if (info.UpdateInfoHistory.Count == 0)
        {
            info.AddUpdateHistory(Version.BundleVersion);
            info.Save(false);
        }
        else if (info.HasUpdateHistory(Version.BundleVersion) == false)
        {
            info.AddUpdateHistory(Version.BundleVersion);
            info.Save(false);

            var itemPInfo = ItemPersistanceInfo.Instance;
            itemPInfo.AddHintItem(5);
            itemPInfo.Save(false);

            SceneData.DialogManager.ShowUpdateThanksDialog();
        }
    }
}
