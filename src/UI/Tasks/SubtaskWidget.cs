/*
 * Renders one subtask row: its description, a count/total label colored by progress, and a
 * checkbox sprite for done, gift-help or plain undone. The help button raises onHelpPressed only
 * for subtasks below their total that list at least one gift id. SetSubtask must be called before
 * the help button is used, since both Setup and the handler read _subtask.
 */
using System;
using Kiss.Player;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Tasks
{
    public class SubtaskWidget : MonoBehaviour
    {
        [SerializeField] private Text _descriptionText;
        [SerializeField] private Text _countText;
        [SerializeField] private Color _undoneColor;
        [SerializeField] private Color _inProgressColor;
        [SerializeField] private Color _doneColor;
        [SerializeField] private Color _descriptionUndoneColor;
        [SerializeField] private Color _descriptionDoneColor;
        [SerializeField] private ImageEx _checkboxImage;
        [SerializeField] private SpriteRef _checkboxEmptySprite;
        [SerializeField] private SpriteRef _checkboxFullSprite;
        [SerializeField] private SpriteRef _checkboxQuestionSprite;

        private Subtask _subtask;

        public event Action<Subtask> onHelpPressed; 

        public void SetSubtask(Subtask subtask)
        {
            _subtask = subtask;
            Setup();
        }

        private void Setup()
        {
            bool isDone = false;
            _descriptionText.text = _subtask.description;
            _countText.text = _subtask.count + "/" + _subtask.total;
            // Three states come from the counts: 0 is undone, count equal to total is done, and
            // anything else is in progress. For example, 0/5 is undone, 2/5 is in progress and 5/5
            // is done. Only exact equality counts as done.
            if (_subtask.count == 0)
            {
                _countText.color = _undoneColor;
            }
            else if (_subtask.count != _subtask.total)
            {
                _countText.color = _inProgressColor;
            }
            else
            {
                isDone = true;
                _countText.color = _doneColor;
            }
            // Subtasks that are not done and list gift ids show the question-mark sprite instead
            // of the empty box.
            var isGiftType = _subtask.giftIds != null && _subtask.giftIds.Count > 0 && !isDone;

            // Description color has only two states, done and not done, so in-progress rows share
            // the undone description color.
            _descriptionText.color = isDone ? _descriptionDoneColor : _descriptionUndoneColor;

            _checkboxImage.sprite = isDone ? _checkboxFullSprite : _checkboxEmptySprite;
            if(isDone) _checkboxImage.sprite = _checkboxFullSprite;
            else if(isGiftType) _checkboxImage.sprite = _checkboxQuestionSprite;
            else _checkboxImage.sprite = _checkboxEmptySprite;
        }

        public void OnHelpButtonPressed()
        {
            // Needs count below total and a non-empty gift id list; with no subscribers the press
            // does nothing.
            if (_subtask.count < _subtask.total && _subtask.giftIds != null && _subtask.giftIds.Count > 0 && onHelpPressed != null)
                onHelpPressed(_subtask);
        }
    }
}
