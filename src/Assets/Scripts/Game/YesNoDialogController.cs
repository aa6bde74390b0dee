/*
 * Confirmation dialog driven by its type. Start fills the message and button labels for the type.
 * Yes runs the type's action and then destroys the dialog, and no only destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    public class YesNoDialogController : MonoBehaviour
    {
        /// <summary>
        /// Delete is the only value, and each switch in this class handles it.
        /// </summary>
        public enum Type
        {
            Delete,
        }
    
        public Type type;

        public Text messageText;
        public Text yesText;
        public Text noText;
        
        void Start()
        {
            switch (type)
            {
                case Type.Delete:
                    SetMessage(string.Empty, string.Empty, string.Empty);
                    break;
            }
        }
    
        /// <summary>
        /// The three texts are always set together, so each type supplies the message and both
        /// button labels.
        /// </summary>
        private void SetMessage(string messageTextString, string yesTextString, string noTextString)
        {
            messageText.text = messageTextString;
            yesText.text = yesTextString;
            noText.text = noTextString;
        }
        
        public void OnYesClick()
        {
            switch (type)
            {
                case Type.Delete:
                    ExecuteDelete();
                    break;
            }
            // Destroy sits outside the switch, so the dialog closes after yes whatever the type
            // is.
            Destroy(gameObject);
        }
        
        public void OnNoClick()
        {
            Destroy(gameObject);
        }

        private void ExecuteDelete()
        {
        }
    }
}
