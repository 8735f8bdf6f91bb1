/*
 * Tutorial step overlay made of a panel with a step number, name, description and optional next
 * button, plus a shadow hole placed over a given RectTransform. The full Setup overload shows
 * everything and rebinds the button. The shorter overloads either skip the hole or show the hole
 * alone with the panel hidden. Hide deactivates the whole object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI
{
    public class TutorialPanel : ValidateMonoBehaviour
    {
        [SerializeField]
        protected Text _stepNumber;
        [SerializeField]
        protected Text _stepName;
        [SerializeField]
        protected Text _stepDescription;
        [SerializeField]
        protected Button _nextButton;
        [SerializeField]
        protected Text _nextButtonText;
        [SerializeField]
        protected TutorialShadowHole _hole;
        [SerializeField]
        protected GameObject _panel;

        public bool isVisible
        {
            // Uses activeInHierarchy, so an inactive parent also makes this false.
            get { return gameObject.activeInHierarchy; }
        }

        public void Setup(int number, string name, string description, RectTransform shadowHole, string nextButtonCaption = null, Action nextButtonAction = null)
        {
            gameObject.SetActive(true);
            _panel.SetActive(true);
            // A step number of 0 or less hides the number, but its text is still set.
            _stepNumber.gameObject.SetActive(number > 0);
            _stepNumber.text = number + ".";
            _stepName.text = name;
            _stepDescription.text = description;
            
            // An empty caption keeps the previous button text.
            if(!string.IsNullOrEmpty(nextButtonCaption))
                _nextButtonText.text = nextButtonCaption;
            
            // Listeners from an earlier step are removed first, so one press runs only the current
            // step's action.
            _nextButton.onClick.RemoveAllListeners();
            
            if(nextButtonAction != null)
            {
                _nextButton.gameObject.SetActive(true);
                _nextButton.onClick.AddListener(() =>
                {
                    nextButtonAction();
                });
            }
            else
            {
                // Without an action the button is hidden.
                _nextButton.gameObject.SetActive(false);
            }

            // The hole is optional here, and the overload without a RectTransform passes null for
            // it.
            if(_hole != null)
            {
                _hole.SetRect(shadowHole);
            }
        }

        public void Setup(int number, string name, string description, string nextButtonCaption = null, Action nextButtonAction = null)
        {
            Setup(number, name, description, null, nextButtonCaption, nextButtonAction);
        }

        public void Setup(RectTransform shadowHole)
        {
            gameObject.SetActive(true);
            // Only the hole is shown; the step texts and button stay hidden along with the panel.
            _panel.SetActive(false);

            _hole.SetRect(shadowHole);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
