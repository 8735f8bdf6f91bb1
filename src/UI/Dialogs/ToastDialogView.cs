/*
 * View of the toast: holds the message text and supplies how long the toast stays up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class ToastDialogView : AnimatedAppearDialogView<ToastDialog>
    {
        [SpaceAttribute(10)]
        [SerializeField]
        Text _description;
        /// <summary>
        /// Seconds the toast stays before ToastDialog hides it.
        /// </summary>
        [SerializeField]
        float _showingTime = 2f;

        public ToastDialogView() : base()
        {
        }

        public void Initialize(string descriptionMsg)
        {
            _description.text = descriptionMsg;
        }

        public float GetShowingTime()
        {
            return _showingTime;
        }
    }
}
