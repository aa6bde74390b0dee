/*
 * Dialog shown for a locked level, offering to buy an unlock item and, in one case, a review
 * button instead. Show stores the world, level and item, then fills the texts through ShowBasic
 * for world 0 or ShowLuminous for world 1; any other world leaves the texts as they are. A
 * purchase click requests the purchase and subscribes OnPurchased, which unsubscribes and closes
 * the dialog. The review, purchase-result and cancel paths each end by destroying the game object,
 * and OnDestroy removes the purchase handler again.
 */
using System;
using DG.Tweening;
using Main.Common;
using Main.Data;
using Main.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    public class LockedDialogController : MonoBehaviour
    {
        [SerializeField] private GameObject reviewButton;
        [SerializeField] private LockedDialogPurchaseButton purchaseButton;
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Text purchaseText;
        [SerializeField] private Text levelText;
        [SerializeField] private Text reviewText;
        [SerializeField] private Text cancelText;
        [SerializeField] private Text priceText;
        [SerializeField] private GameObject spacer;

        /// <summary>
        /// Item passed to Show. Its price fills priceText and its product id is bought in
        /// OnPurchaseClick, which does nothing while the item is null.
        /// </summary>
        private IAPItemMaster.ItemElement unlockLevelItem;
        
        public event Action OnReviewButtonClickEvent;
        
        private int worldNumber;
        private int levelNumber;

        /// <summary>
        /// 現AreaはiosでLevel２的位置づけになっているか
        /// たとえ初回独占板広告時にReviewを受け取らなくても、他のLevelを開放すると再度現AreaのReviewの権利が
        /// 戻ってくるのでその対応
        /// </summary>
        public bool IsIOSLevel2 { get; set; }

        private static bool IsIOS
        {
            get
            {
                return false;
            }
        }
        
        public void Show(int worldNumber, int levelNumber, IAPItemMaster.ItemElement itemElement)
        {
            this.worldNumber = worldNumber;
            this.levelNumber = levelNumber;
            this.unlockLevelItem = itemElement;
            switch (worldNumber)
            {
                case 0:
                    ShowBasic(levelNumber, itemElement);
                    break;
                case 1:
                    ShowLuminous(levelNumber, itemElement);
                    break;
            }
        }

        private void ShowBasic(int levelNumber, IAPItemMaster.ItemElement itemElement)
        {
            purchaseButton.ApplyLevelColor(SceneData.ColorData.GetAreaColor(worldNumber, levelNumber));
            SetReviewButton(worldNumber, levelNumber);
            
            titleText.text = TextData.Text(200);
            // Display names are 1-based: levelNumber 1 gives "LEVEL 2" as the level to unlock and
            // "LEVEL 1" as the level before it.
            var unlockLevelString = string.Format("LEVEL {0}", levelNumber + 1);
            var beforeLevelString = string.Format("LEVEL {0}", levelNumber);
            // When the review button is active, the review message replaces the message naming the
            // two levels.
            if(reviewButton.activeSelf){
                messageText.text = TextData.Text(201);
                reviewText.text = TextData.Text(204);
            }
            else{
                messageText.text = string.Format(TextData.Text(202), unlockLevelString, beforeLevelString);
            }
                
            priceText.text = unlockLevelItem.LocalPrice;
            purchaseText.text = TextData.Text(205);
            levelText.text = unlockLevelString;
            cancelText.text = TextData.Text(206);
        }

        /// <summary>
        /// Level names come from LuminousLevelNameList at levelNumber and levelNumber - 1, so
        /// levelNumber must be at least 1 and inside the list.
        /// </summary>
        private void ShowLuminous(int areaNumber, IAPItemMaster.ItemElement itemElement)
        {
            purchaseButton.ApplyLevelColor(SceneData.ColorData.GetAreaColor(1, areaNumber));
            SetReviewButton(worldNumber, areaNumber);
            titleText.text = TextData.Text(200);
            var unlockLevelString = LuminousWorldConstant.LuminousLevelNameList[levelNumber];
            var beforeLevelString = LuminousWorldConstant.LuminousLevelNameList[levelNumber - 1];
            messageText.text = TextData.Format(202, unlockLevelString, beforeLevelString);
            purchaseText.text = TextData.Text(205);
            levelText.text = unlockLevelString;
            priceText.text = unlockLevelItem.LocalPrice;
            cancelText.text = TextData.Text(206);
        }

        /// <summary>
        /// Hides the review button (showing the spacer) unless the platform is iOS, the world is 0,
        /// the level index is 1 and incentive review is enabled. When all of these hold, it only
        /// sets IsIOSLevel2 and leaves the button as it is.
        /// </summary>
        private void SetReviewButton(int worldNumber, int areaNumber)
        {
            // Android時は常にfalse
            if (!IsIOS)
            {
                SetReviewButtonVisible(false);
                return;
            }
            
            // Level2でない
            if (worldNumber != 0 || areaNumber != 1)
            {
                SetReviewButtonVisible(false);
                return;
            }
            
            // Reviewのインセンティブが不要
            if (!SceneData.EnableIncentiveReview)
            {
                SetReviewButtonVisible(false);
                return;
            }
                        
            IsIOSLevel2 = true;
        }

        public void OnReviewButtonClick()
        {
            ReviewUtility.ShowReviewPage("com.example.oneline");

            // レビュー依頼が先に来るため、ここでレベル2を開放する
            if (this.levelNumber == 1)
            {
                var instance = StageClearPersistanceInfo.Instance;
                instance.UnlockLevel(0, 1);
                instance.Save(true);
            }
            
            // Marking the review as done and saving it before raising the event means handlers
            // already see the stored flag.
            var applicationInstance = ApplicationPersistanceInfo.Instance;
            applicationInstance.StoreReviewDone = true;
            applicationInstance.Save(false);
            
            if(OnReviewButtonClickEvent != null)
                OnReviewButtonClickEvent();
            
            Destroy(gameObject);

        }
        
        public void OnPurchaseClick()
        {
            if (unlockLevelItem == null)
            {
                return;
            }
            
            var purchaseManager = IAPManager.Instance;
            // An uninitialised manager only starts initialisation, so nothing is bought on this
            // click and the player has to click again.
            if (!purchaseManager.IsInitialized)
            {
                purchaseManager.InitializePurchasing();
                return;
            }
                var productId = unlockLevelItem.IdUnityIAP;
                purchaseManager.Purchase(productId);
                // The handler is attached after the purchase is requested, and OnPurchased
                // detaches it when the result arrives.
                purchaseManager.OnIAPPurchased += OnPurchased;
        }

        /// <summary>
        /// Closes the dialog whether the purchase succeeded or not, because success is not checked.
        /// </summary>
        void OnPurchased(string productId, bool success)
        {
            var purchaseManager = IAPManager.Instance;
            if (purchaseManager != null)
            {
                purchaseManager.OnIAPPurchased -= OnPurchased;
            }
            Destroy(gameObject);
        }


        private void SetReviewButtonVisible(bool visible)
        {
            // The spacer is shown exactly when the review button is hidden, which keeps the layout
            // balanced.
            spacer.SetActive(!visible);
            reviewButton.SetActive(visible);
        }

        public void OnCancelButtonClick()
        {
            Destroy(gameObject);
        }
        
        void OnDestroy()
        {
            try
            {
                // Any exception raised while detaching is logged with its stack trace instead of
                // escaping OnDestroy.
                IAPManager.Instance.OnIAPPurchased -= OnPurchased;
            }
            catch (Exception ex)
            {
                GAWrapper.LogException("LockedDialogContoller " + ex.StackTrace, false);
            }
        }
    }
}
