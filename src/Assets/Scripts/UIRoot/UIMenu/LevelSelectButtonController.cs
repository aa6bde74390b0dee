/*
 * Sets up one level button for world 0 (numbered levels) or world 1 (named luminous levels),
 * colouring it from the area colour table. The label shows Perfect with a trophy at 50 clears,
 * LOCKED when the level cannot be played, and otherwise the clear count over the stage count.
 * Tapping a locked level opens a locked dialog with the matching unlock item. Tapping an open
 * level stores the world and area and moves to stage select.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
	public class LevelSelectButtonController : MonoBehaviour
	{
		private int areaNumber;
		private int worldNumber;

		[SerializeField]
		private Text levelText;

		[SerializeField]
		private Image bgImage;

		[SerializeField]
		private Image trophyImage;

		[SerializeField]
		private Text clearCountText;

		private StageClearPersistanceInfo stageClearPersistanceInfo;

		public void Set(int worldNumber , int areaNumber)
		{
			this.worldNumber = worldNumber;
			this.areaNumber = areaNumber;

			if (worldNumber == 0)
			{
				levelText.text = "LEVEL " + (areaNumber + 1);
				levelText.color = Color.white;
				bgImage.color = SceneData.ColorData.GetAreaColor(0,areaNumber);
				clearCountText.color = SceneData.ColorData.GetAreaColor(0,areaNumber);
			}
			else if (worldNumber == 1)
			{
				levelText.text = LuminousWorldConstant.LuminousLevelNameList[areaNumber];
				levelText.color = Color.white;
				bgImage.color = SceneData.ColorData.GetAreaColor(1,areaNumber);
				clearCountText.color = SceneData.ColorData.GetAreaColor(1,areaNumber);
			}
			
			UpdateButton();
			
		}

		public void UpdateButton()
		{
			stageClearPersistanceInfo = StageClearPersistanceInfo.Instance;

			// Perfect is checked before the lock test, so a level with 50 clears shows Perfect
			// whatever its lock state.
			if (stageClearPersistanceInfo.ClearCountOfLevel (worldNumber, areaNumber) == 50)
			{
				PerfectButtonState();
			} else if (!PersistanceInfoHelper.CanPlayLevel(worldNumber, areaNumber))
			{
				trophyImage.gameObject.SetActive(false);
				clearCountText.text = "LOCKED";
			}
			else
			{
				trophyImage.gameObject.SetActive(false);
				// World 0 takes its stage count from WorldInfo and any other world from
				// World2Info. For example, 12 clears of 50 stages shows '★     12/50'.
				clearCountText.text = "★     " + stageClearPersistanceInfo.ClearCountOfLevel (worldNumber, areaNumber) + "/" +
				                      (worldNumber == 0 ? SceneData.WorldInfo : SceneData.World2Info).areas [areaNumber].stages.Count;
			}
		}

	
		private void PerfectButtonState()
		{
			trophyImage.gameObject.SetActive (true);
			clearCountText.text = "Perfect";
		}

		public void OnClick()
		{
			if (!PersistanceInfoHelper.CanPlayLevel(worldNumber, areaNumber))
			{
				var iapItemMaster = IAPManager.Instance.IAPItemMaster;
				// areaNumber is used as the Extra to match; the item can be null and is handed to
				// the dialog as it is.
				var itemElement = iapItemMaster.SelectLevelUnlockItemId(worldNumber, areaNumber);
				SceneData.DialogManager.ShowLockedDialog(worldNumber, areaNumber,itemElement);
				return;
			}
			
			// The area and world are stored before the state change to StageSelect.
			SceneData.AreaNumber = areaNumber;
			SceneData.Instance.WorldNumber = worldNumber;
			SceneData.ChangeGameState(SceneData.GameState.StageSelect);
		}
	}
}
