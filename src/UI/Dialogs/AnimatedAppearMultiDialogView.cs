/*
 * Dialog view that picks one of several content prefabs by a key the subclass supplies. It
 * instantiates the prefab inside a container and hands it the subclass's parameters, the model and
 * this view, then runs the normal animated show.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [RequireComponent(typeof (Animator))]
    public abstract class AnimatedAppearMultiDialogView<T> : AnimatedAppearDialogView<T>, IMultiDialogView where T: IDialogViewModel
    {
        [SerializeField]
        public List<DialogContentNote> variations = new List<DialogContentNote>();

        [SerializeField]
        Transform _contentContainer;

        public abstract string GetContentKey();

        protected abstract ADialogContentParams GetContentParams();
        
        public DialogContentNote GetDialogContentNote()
        {
            // Matches the exact key only; unlike OnShow, it has no fallback to the default entry.
            return variations.Find(v => v.key == GetContentKey());
        }

        public override void OnShow()
        {
            string contentKey = GetContentKey();
            DialogContentNote variation = variations.Find(x => x.key == contentKey);
            if (variation == null)
            {
                // With no match, the entry keyed "default" or with an empty key is used.
                variation = variations.Find(x => x.key == "default" || string.IsNullOrEmpty(x.key));
            }
            
            if (_contentContainer == null)
            {
                Debug.LogError("contentContainer is missing in dialog prefab use transform for Instantiate");
                // Falling back to the dialog's own transform keeps the content placeable when the
                // container is not set.
                _contentContainer = transform;
            }

            // A new content instance is created on each show.
            var content = Instantiate(variation.contentPrefab, _contentContainer);
            content.Initialize(GetContentParams());
            content.OnInstantiate(_model, this);

            // Content is set up before the base show activates and animates the dialog.
            base.OnShow();
        }
    }
}
