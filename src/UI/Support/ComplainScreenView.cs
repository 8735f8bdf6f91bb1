/*
 * View for the complaint form, which has a dropdown of complaint types and a comment field. OnShow
 * fills _complainList with localized captions mapped to reason ids 0 to 4 and builds the dropdown
 * options from its keys. This lets OnSendButtonPressed turn the selected caption back into an id.
 * Sending is allowed only when a real type (not id 0) is picked and the comment is not empty;
 * otherwise the missing fields get a red frame and a footer message appears. The send button is
 * disabled while a request is pending and re-enabled by ShowResult on failure. Frames go back to
 * default whenever the footer message hides.
 */
using System.Collections.Generic;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Support
{
    public class ComplainScreenView : AScreenView<ComplainScreen>
    {
        [SerializeField]
        private Dropdown _dropdownSubject;
        [SerializeField]
        private InputFieldEx _fieldReason;
        [SerializeField]
        private SpriteRef _frameDefault;
        [SerializeField]
        private SpriteRef _frameRed;
        [SerializeField]
        private Button _sendButton;

        private const string _locKeyFieldsError = "frame_fields_error";
        private const string _locKeySendError = "frame_send_error";
        private const string _locKeySendOk = "frame_send_ok";
        
        private const string _locKeyDefault = "complain_default";
        private const string _locKeySpam = "spam";
        private const string _locKeyPhoto = "complain_photo";
        private const string _locKeyAbuse = "complain_abuse";
        private const string _locKeyOther = "other";

        private ImageEx _dropdownImg;
        private ImageEx _commentsImg;

        /// <summary>
        /// Keys are localized captions, so each caption must be distinct, because Dictionary.Add
        /// throws on a duplicate key.
        /// </summary>
        private readonly Dictionary<string, int> _complainList = new Dictionary<string, int>();

        public void OnBackPressed()
        {
            _viewModel.GoPreviousScreen();
        }

        public void OnSendButtonPressed()
        {
            int selected = 0;
            
            // The caption text is one of this dictionary's keys, since OnShow builds the options
            // from those keys.
            selected = _complainList[_dropdownSubject.captionText.text];

            var comment = _fieldReason.text;

            // Frames are reset first, so a field fixed since the last try does not stay red.
            ClearAllFrames();
            
            if (CheckFieldsFill(selected))
            {
                // Disabled to block repeat sends until ShowResult reports a failure.
                _sendButton.interactable = false;
                
                _viewModel.SendComplaint(selected, comment);
            }
            else
            {
                SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.ShowTemporally
                    (FooterInfoType.negative, LocalizationData.instance.GetString(_locKeyFieldsError, "Please fill in all fields before sending"), 3);
            }
        }

        public void ShowResult(bool complainSendResult)
        {
            // On success the button stays disabled, because ComplainScreen leaves the screen after
            // a delay.
            if (complainSendResult)
            {
                SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.ShowTemporally
                    (FooterInfoType.positive, LocalizationData.instance.GetString(_locKeySendOk, "Thank you! Your message has been sent."), 3);
            }
            else
            {
                _sendButton.interactable = true;
                SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.ShowTemporally
                    (FooterInfoType.negative, LocalizationData.instance.GetString(_locKeySendError, "Unable to send your message, please try again."), 3);
            }
        }

        private void Start()
        {
            // These images are cached once; the frame methods swap their sprites.
            _dropdownImg = _dropdownSubject.targetGraphic.GetComponent<ImageEx>();
            _commentsImg = _fieldReason.targetGraphic.GetComponent<ImageEx>();
        }

        protected override void OnShow()
        {
            // Reason id 0 is the placeholder caption, and CheckFieldsFill rejects it.
            _complainList.Add(LocalizationData.instance.GetString(_locKeyDefault, "Select Complaint Type"), 0);
            _complainList.Add(LocalizationData.instance.GetString(_locKeySpam, "SPAM"), 1);
            _complainList.Add(LocalizationData.instance.GetString(_locKeyPhoto, "Incorrect Photo"), 2);
            _complainList.Add(LocalizationData.instance.GetString(_locKeyAbuse, "Abuse"), 3);
            _complainList.Add(LocalizationData.instance.GetString(_locKeyOther, "Other"), 4);
            
            // Options are rebuilt from the dictionary keys, so each caption text matches a key
            // exactly.
            _dropdownSubject.ClearOptions();
            
            foreach (KeyValuePair<string, int> keyValuePair in _complainList)
            {
                _dropdownSubject.options.Add(new Dropdown.OptionData {text = keyValuePair.Key});
            }
            
            _dropdownSubject.RefreshShownValue();
            
            _sendButton.interactable = true;
            
            // Red frames clear whenever the footer message hides, so error highlights last only as
            // long as the message.
            SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.onFooterHide += ClearAllFrames;
        }

        protected override void OnHide()
        {
            // Hides the footer message and detaches the handler that OnShow added.
            SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.Hide();
            
            SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.onFooterHide -= ClearAllFrames;
            
            base.OnHide();
        }

        private bool CheckFieldsFill(int complainId)
        {
            var incorrectlyFilled = new List<ImageEx>();
            // Id 0 means no complaint type was chosen.
            if (complainId == 0)
            {
                incorrectlyFilled.Add(_dropdownImg);
            }
            
            // Both problems are collected before returning, so both fields can turn red at once.
            if (string.IsNullOrEmpty(_fieldReason.text))
            {
                incorrectlyFilled.Add(_commentsImg);
            }
            
            if (incorrectlyFilled.Count == 0)
                return true;
            
            ChangeFramesToError(incorrectlyFilled);
            return false;
        }

        private void ClearAllFrames()
        {
            _dropdownImg.sprite  = _frameDefault;
            _commentsImg.sprite  = _frameDefault;
        }
        
        private void ChangeFramesToError(List<ImageEx> list)
        {
            foreach (ImageEx item in list)
            {
                if (item != null)
                {
                    item.sprite = _frameRed;
                }
            }
        }
    }
}
