/*
 * Support feedback form. OnShow fills the subject dropdown with a default entry whose id is 0
 * followed by any configured ticket subjects, and prefills the name from the profile. Sending maps
 * the dropdown caption back to a subject id, requires a chosen subject and non-empty name, email
 * and comments, and marks each missing one with a red frame; on success it disables the send
 * button and passes the data to the view model. ShowResult shows a footer message and re-enables
 * the button only on failure. Red frames reset whenever the footer message hides.
 */
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Support {
  public class FeedbackScreenView : AScreenView<FeedbackScreen> {
    public FeedbackScreenView() {
    }

    private const string _defaultSubject = "Choose the subject";
    private const string _locKeyDefaultSubject = "feedback_default_subject";
    private const string _locKeyFieldsError = "frame_fields_error";
    private const string _locKeySendError = "frame_send_error";
    private const string _locKeySendOk = "frame_send_ok";


    [SerializeField]
    Dropdown _dropdownSubject;
    [SerializeField]
    InputFieldEx _fieldName;
    [SerializeField]
    InputFieldEx _fieldEmail;
    [SerializeField]
    InputFieldEx _fieldComments;

    [SerializeField]
    SpriteRef _frameDefault;
    [SerializeField]
    SpriteRef _frameRed;

    [SerializeField]
    Button _sendButton;

    TicketSubject _currentTicket;

    private List<TicketSubject> _tickets = new List<TicketSubject>();
    private ImageEx _fieldNameImg;
    private ImageEx _fieldEmailImg;
    private ImageEx _fieldCommentsImg;
    private ImageEx _dropdownImg;

    public void OnBackPressed() {
      _viewModel.GoPreviousScreen();
    }

    public void OnSendButtonPressed() {
      // The loop has no break, so duplicate titles resolve to the last match; no match leaves 0,
      // which validation rejects as no subject.
      int subjectId = 0;
      foreach (var ticket in _tickets) {
        if (ticket.title == _dropdownSubject.captionText.text) {
          subjectId = ticket.subjectId;
        }
      }

      string name = _fieldName.text;
      string email = _fieldEmail.text;
      string comments = _fieldComments.text;

      // Frames are reset before validating so only fields still missing on this attempt turn red.
      ClearAllFrames();
      if (CheckFieldsFill(subjectId)) {
        // The button stays disabled until ShowResult reports a failure, so a second press cannot
        // send again while the request is pending.
        _sendButton.interactable = false;
        _viewModel.SendFeedback(subjectId, name, email, comments);
      } else {
        // When this footer hides, the onFooterHide handler clears the red frames again.
        KissUI.instance.footerInfoMessage.ShowTemporally(FooterInfoType.negative, LocalizationData.instance.GetString(_locKeyFieldsError, "Please fill in all fields before sending"), 3);
      }
    }

    public void SetComment(string comment) {
      _fieldComments.text = comment;
    }

    public void ShowResult(bool feedbackSendRequestResult) {
      if (feedbackSendRequestResult) {
        KissUI.instance.footerInfoMessage.ShowTemporally(FooterInfoType.positive, LocalizationData.instance.GetString(_locKeySendOk, "Thank you! Your message has been sent."), 3);
      } else {
        _sendButton.interactable = true;
        KissUI.instance.footerInfoMessage.ShowTemporally(FooterInfoType.negative, LocalizationData.instance.GetString(_locKeySendError, "Unable to send your message, please try again."), 3);
      }
    }

    void Start() {
      // The field ImageEx components are cached here; ClearAllFrames null-checks them because they
      // stay null until Start has run.
      _fieldNameImg = _fieldName.targetGraphic.GetComponent<ImageEx>();
      _fieldEmailImg = _fieldEmail.targetGraphic.GetComponent<ImageEx>();
      _fieldCommentsImg = _fieldComments.targetGraphic.GetComponent<ImageEx>();
      _dropdownImg = _dropdownSubject.targetGraphic.GetComponent<ImageEx>();
    }

    protected override void OnShow() {
      _tickets.Clear();
      // Subject id 0 belongs to this default entry, and CheckFieldsFill treats 0 as no subject
      // chosen.
      _tickets.Add(new TicketSubject(0, LocalizationData.instance.GetString(_locKeyDefaultSubject, _defaultSubject)));
      if (GameConfig.instance.ticketSubjects != null && GameConfig.instance.ticketSubjects.Length > 0) {
        _tickets.AddRange(GameConfig.instance.ticketSubjects);
      }

      _dropdownSubject.ClearOptions();
      foreach (var ticket in _tickets) {
        _dropdownSubject.options.Add(new Dropdown.OptionData { text = ticket.title });
      }
      // Options were edited directly, so RefreshShownValue is needed to update the shown caption.
      _dropdownSubject.RefreshShownValue();

      if (PlayerStats.readOnly.profile != null) {
        _fieldName.text = PlayerStats.readOnly.profile.firstName;
      }

      _sendButton.interactable = true;

      // Added on every show and removed in OnHide, so alternating shows and hides keep a single
      // handler.
      KissUI.instance.footerInfoMessage.onFooterHide += ClearAllFrames;
    }

    protected override void OnHide() {
      KissUI.instance.footerInfoMessage.Hide();
      KissUI.instance.footerInfoMessage.onFooterHide -= ClearAllFrames;
      base.OnHide();
    }

    bool CheckFieldsFill(int subjectId) {
      List<ImageEx> fieldsToErrorFrames = new List<ImageEx>();
      // Every missing field is collected before marking, so one press flags all of them at once
      // rather than just the first.
      if (subjectId == 0) {
        fieldsToErrorFrames.Add(_dropdownImg);
      }
      if (string.IsNullOrEmpty(_fieldName.text)) {
        fieldsToErrorFrames.Add(_fieldNameImg);
      }
      if (string.IsNullOrEmpty(_fieldEmail.text)) {
        fieldsToErrorFrames.Add(_fieldEmailImg);
      }
      if (string.IsNullOrEmpty(_fieldComments.text)) {
        fieldsToErrorFrames.Add(_fieldCommentsImg);
      }
      if (fieldsToErrorFrames.Count == 0) {
        return true;
      }
      // The error frames are applied only when at least one field is missing.
      ChangeFramesToError(fieldsToErrorFrames);
      return false;
    }

    void ClearAllFrames() {
      if (_dropdownImg != null) {
        _dropdownImg.sprite = _frameDefault;
      }
      if (_fieldNameImg != null) {
        _fieldNameImg.sprite = _frameDefault;
      }
      if (_fieldEmailImg != null) {
        _fieldEmailImg.sprite = _frameDefault;
      }
      if (_fieldCommentsImg != null) {
        _fieldCommentsImg.sprite = _frameDefault;
      }
    }

    void ChangeFramesToError(List<ImageEx> list) {
      foreach (var i in list) {
        if (i != null) {
          i.sprite = _frameRed.sprite;
        }
      }
    }
  }
}
