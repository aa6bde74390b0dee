/*
 * Shows the player's hint count and spends a hint when the button is tapped during play. Taps are
 * ignored once the stage is cleared and for one second after an accepted tap. A hint is used only
 * if the stage has hints left beyond those already revealed. With no hints in stock, the shop
 * opens instead.
 */
using System;
using Main.Game;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
	public class HintButtonController : MonoBehaviour
	{
		[SerializeField]
		private Button button;
		public Text hintCountText;
		private bool enable;
		private ItemPersistanceInfo itemPersistanceInfo;

		private void Start()
		{
			enable = true;
			itemPersistanceInfo = ItemPersistanceInfo.Instance;
			itemPersistanceInfo.OnHintItemCountChange += OnHintItemCountChange;
			hintCountText.text = itemPersistanceInfo.HintItemCount.ToString();
		}

		private void OnHintItemCountChange(bool withIncreaseEffect)
		{
			// The point effect plays only on an increase, and only while the button is active in
			// the hierarchy.
			if (withIncreaseEffect && gameObject.activeInHierarchy)
			{
				SceneData.GameRootController.PointEffect(transform, true);
			}

			hintCountText.text = itemPersistanceInfo.HintItemCount.ToString();
		}

		public void OnClick()
		{
			if(!enable) return;
			if (SceneData.GameRootController.ClearFlag) return;
			SoundManager.Instance.PlaySE (SoundManager.SEType.Select);
			// The one-second lockout starts before the limit and stock checks, so it also applies
			// to taps that then do nothing.
			enable = false;
			
			Observable.Timer(TimeSpan.FromSeconds(1))
				.Subscribe(_ => { enable = true;});
			
            // Each hint used counts as three hint entries. With 2 uses the limit is 6, so a stage
            // with 6 or fewer hints does nothing more.
            var limitHint = 3 * SceneData.GameRootController.UseHintCount;

            if (SceneData.StageInfo.hint.Count <= limitHint) return;

            if (!itemPersistanceInfo.HasHintItem)
            {
                SceneData.ChangeGameState(SceneData.GameState.Shop);
                SceneData.ShowShield();
                return;
            }

            SceneData.ShowShield();
            itemPersistanceInfo.ConsumeHintItem();
            itemPersistanceInfo.Save();
			SceneData.GameRootController.ShowHint();
		}
	}
}
