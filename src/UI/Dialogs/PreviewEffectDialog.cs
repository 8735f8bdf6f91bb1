/*
 * Previews a room effect on the player's own avatar inside a dialog. OnShow reads ShowParameters,
 * decides which buttons to show, keeps the equip callback and effect item, then has the view set
 * up its slots and start a looping preview. The view reads the effect id and type back from the
 * model through GetEffectId and GetEffectType. Pressing Equip or How-to-get calls into the model
 * and hides the dialog, and OnHide stops the preview coroutine.
 */
using System;
using System.Collections;
using Kiss.Artifacts;
using Kiss.Effects;
using Kiss.Player;
using Kiss.Room;
using Kiss.UI.Room;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Kiss.UI.Dialogs
{
	[DialogResource("PreviewEffectDlg", typeof(PreviewEffectDialogView))]
	public class PreviewEffectDialog : ADialog<PreviewEffectDialogView>
	{
		private Action _onEquip;
		private EffectItemReadOnly _effectItem;

		public override bool queued {
			get { return false; }
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));

			// A null parameter, or one of another type, leaves the buttons, callback and effect
			// item unset, and no preview starts.
			if(parameter != null && parameter is ShowParameters)
			{
				var arguments = parameter as ShowParameters;
				var isInTheInventory = arguments.inventoryEffectItem != null;
				// Counts as equipped only when an active effect exists and has the same effectId
				// as the one previewed; a null equippedEffect means not equipped.
				var isEquipped = arguments.equippedEffect != null && arguments.equippedEffect.effectId == arguments.effectItem.effectId;
				_view.ShowButtons(isInTheInventory, isEquipped);
				_onEquip = arguments.onEquip;
				_effectItem = arguments.effectItem;
				_view.InitPlayerSlot(_game.playerStats.profile);
				_view.PlayEffect(true);
			}
		}

		public void Equip()
		{
			// Does nothing when the caller passed no onEquip callback.
			if(_onEquip != null)
				_onEquip();
		}

		public void HowToGet()
		{
			SingletonMonoBehaviour<KissUI>.instance.OpenHowToGetEffectsDialog();
		}

		public int GetEffectId()
		{
			return _effectItem.effectId;
		}

		public EffectType GetEffectType()
		{
			return _effectItem.type;
		}

		public class ShowParameters
		{
			public EffectItemReadOnly effectItem;
			public ActiveEffectReadOnly equippedEffect;
			public EffectInventoryItemReadOnly inventoryEffectItem;
			public Action onEquip;
		}
	}

	public class PreviewEffectDialogView : AnimatedAppearDialogView<PreviewEffectDialog>
	{
		[SerializeField] private PlayerSlot _player;
		[SerializeField] private PlayerSlot _womanAvatar;
		[SerializeField] private PlayerSlot _manAvatar;
		[SerializeField] private Button _equipButton;
		[SerializeField] private Button _howToGetButton;
		[SerializeField] private PlayerAnswerPlace _place;
		[SerializeField] private PlayerAnswerPlace _avatarPlace;

		private Gender _playerGender;
		private Coroutine _previewCoroutine;

		/// <summary>
		/// Unlike the action-frame preview, no frame is applied to the player here; both avatar
		/// slots get the same default profile.
		/// </summary>
		public void InitPlayerSlot(Profile profile)
		{
			_playerGender = profile.gender;
			_player.Initialize(new Kiss.Room.Player(profile, 0).readOnly);

			var femaleProfile = new Profile();
			var femalePlayerReadOnly = new Kiss.Room.Player(femaleProfile, 1).readOnly;
			_womanAvatar.Initialize(femalePlayerReadOnly);
			_manAvatar.Initialize(femalePlayerReadOnly);
		}

		public void OnHowToGetPressed()
		{
			_model.HowToGet();
			Hide();
		}

		public void OnEquipPressed()
		{
			_model.Equip();
			Hide();
		}

		public override void OnHide()
		{
			base.OnHide();
			CoroutinesHost.StopCoroutine(_previewCoroutine);
		}

		public void ShowButtons(bool inInventory, bool isEquipped)
		{
			_equipButton.gameObject.SetActive(inInventory && !isEquipped);
			_howToGetButton.gameObject.SetActive(!inInventory);
		}

		public void PlayEffect(bool looped = false)
		{
			var effectId = _model.GetEffectId();
			var effectType = _model.GetEffectType();
			_previewCoroutine = CoroutinesHost.StartCoroutine(PlayEffectCoroutine(effectId, effectType, looped));
		}

		private IEnumerator PlayEffectCoroutine(int id, EffectType type, bool looped)
		{
			// A male player gets the woman avatar as partner, and any other gender value gets the
			// man avatar.
			var avatar = _playerGender == Gender.Male ? _womanAvatar : _manAvatar;

			// Each pass prepares the player's position for the effect type, waits 1.5 seconds, and
			// for MoveToCenter moves the player and the partner to their answer places, runs the
			// effect, then moves both back. With looped true the passes repeat until OnHide stops
			// the coroutine.
			do
			{
				_player.SetEffectPreposition(type);

				yield return new WaitForSeconds(1.5f);

				if(type == EffectType.MoveToCenter)
				{
					_player.MoveToAnswerPlace(_place);
					avatar.MoveToAnswerPlace(_avatarPlace);
				}
				
				// Runs the effect as a nested coroutine on this view and waits for it to finish,
				// so the move back starts only after the effect has ended.
				yield return StartCoroutine(_player.PlayRoomEffect(id, type));

				if(type == EffectType.MoveToCenter)
				{
					_player.MoveBackFromAnswerPlace();
					avatar.MoveBackFromAnswerPlace();
				}
			} while(looped);
		}
	}
}
