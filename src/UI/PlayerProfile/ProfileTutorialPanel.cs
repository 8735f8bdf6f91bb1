/*
 * Extends TutorialPanel with the profile screen's back button, two info animators, two
 * pointer-hand objects and three rect hints, exposed as public fields with no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile
{
    public class ProfileTutorialPanel : TutorialPanel
    {
        public Button backButton;
        
        public Animator statisticsInfoAnimator;
        public Animator giftsInfoAnimator;

        public GameObject nextButtonHand;
        public GameObject backButtonHand;

        public RectTransform backButtonRectHint;
        public RectTransform statsRectHint;
        public RectTransform giftsRectHint;

    }    
}
