/*
 * Arrow popup describing one expired good. Show looks up a collection name when the good's id
 * parses as a uint, loads the icon URL for the player's gender, sets the rarity sticker and dialog
 * background, the remaining-time text and the equip button, then opens the base popup at the given
 * rect. The button's label and look depend on whether the good is the player's active frame, hat
 * or icon and on whether an equip callback was passed. Update is overridden with an empty body, so
 * the base per-frame logic does not run.
 */
using System.Linq;
using Kiss.Config;
using Kiss.UI.Common;
using Kiss.UI.Rarity;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Stats;
using Kiss.Artifacts;

namespace Kiss.UI.Shop {
  [RequireComponent(typeof(Animator))]
  public class InventoryItemPopup : PopupWithArrow {
    [SerializeField]
    private ImageEx _dialogBackground;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private RemoteRawImage _goodsIcon;
    [SerializeField]
    private TextWithImages _timerText;
    [SerializeField]
    private RaritySticker _rarity;
    [SerializeField]
    private Button _wearButton;
    [SerializeField]
    private Text _wearButtonText;
    private Image _buttonImage;

    public void Show(Rect point, ExpiredGoodReadOnly good, System.Action onEquipPressed = null) {
      Collection collection = null;
      uint collectionId;
      // Non-numeric ids leave collection null, so the title becomes empty and InitializeTitle
      // hides it.
      if (uint.TryParse(good.id, out collectionId)) {
        collection = SingletonMonoBehaviour<GameConfig>.instance.collections.FindCollectionByCollectionId(collectionId, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender);
      }

      InitializeTitle(collection != null ? collection.name : string.Empty);
      InitializeGoodIcon(SingletonMonoBehaviour<GameConfig>.instance.inventory.GetGoodStaticUrl(good.type, good.id, ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender));

      InitializeRarity(FrameRarityData.instance.GetRarityOfGood(new Artifact {
        id = good.id,
        type = good.type
      }));
      
      InitializeTime(good.finishTime);
      InitializeButtons(good, onEquipPressed);

      Show(point);
    }

    protected override void Update() {
    }

    void InitializeTitle(string title) {
      _title.gameObject.SetActive(!string.IsNullOrEmpty(title));

      _title.text = title;
    }

    void InitializeGoodIcon(string url) {
      _goodsIcon.Load(url);
    }

    void InitializeTime(long finishTime) {
      // A finishTime of 0 or less hides the timer, though the text is still set.
      _timerText.gameObject.SetActive(finishTime > 0);

      // Remaining time is the finish time minus local now; a finish two hours ahead gives a
      // two-hour span to format.
      _timerText.textWithImages = ":time: " + TimeSpanExtentions.FormatTimeLeft(DateUtils.ConvertToDateTime(finishTime) - System.DateTime.Now);
    }

    void InitializeRarity(uint rarity) {
      // Rarity 0 hides the sticker; when no RarityInfo has this id, the background comes from the
      // first entry in rarityData.
      _rarity.gameObject.SetActive(rarity != 0);
      _rarity.Initialize(rarity);
      FrameRarityData.RarityInfo info = FrameRarityData.instance.rarityData.Find((FrameRarityData.RarityInfo x) => x.id == rarity);
      _dialogBackground.sprite = ((info != null) ? info.dialogBg : FrameRarityData.instance.rarityData.First().dialogBg);
    }

    void InitializeButtons(ExpiredGoodReadOnly good, System.Action onEquipPressed = null) {
      if (good == null) {
        return;
      }

      // Only frames, hats and icons can count as equipped, and only when the active item of that
      // type has the same id as the good.
      bool isEquiped = false;

      if (good.type == Artifact.Type.Frames) {
        var frame = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveFrame();

        if (frame != null && frame.id == good.id) {
          isEquiped = true;
        }
      }
      else if (good.type == Artifact.Type.Hats) {
        var hat = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveHat();

        if (hat != null && hat.id == good.id) {
          isEquiped = true;
        }
      }
      else if (good.type == Artifact.Type.Icons) {
        var icon = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveIcon();

        if (icon != null && icon.id == good.id) {
          isEquiped = true;
        }
      }

      // Equip is offered when a callback exists and the good is either not equipped or an equipped
      // hat or icon, which gets the Unequip label; an equipped frame gives false and the grey
      // Equipped label.
      var canEquip = onEquipPressed != null && (!isEquiped || (isEquiped && good.type != Artifact.Type.Frames));

      // The button's Image is fetched on first use and cached.
      if (_buttonImage == null) {
        _buttonImage = _wearButton.GetComponent<Image>();
      }
      // Only the button image is toggled; the click listener below is added whatever canEquip is.
      _buttonImage.enabled = canEquip;

      // Clearing listeners first keeps repeated Show calls from stacking handlers on the same
      // button.
      _wearButton.onClick.RemoveAllListeners();
      _wearButton.onClick.AddListener(() => {
        if (onEquipPressed != null) {
          onEquipPressed();
        }

        // Rebuilding the button after the callback lets it reflect the new equipped state before
        // the popup hides.
        InitializeButtons(good, onEquipPressed);
        Hide();
      });

      if (canEquip) {
        _wearButtonText.text = isEquiped ? LocalizationData.instance.GetString("unity_inventory_item_unequip", "Unequip") : LocalizationData.instance.GetString("unity_inventory_item_equip", "Equip");
        _wearButtonText.color = Color.white;
        return;
      }

      _wearButtonText.text = LocalizationData.instance.GetString("unity_inventory_item_equiped", "Equipped");
      _wearButtonText.color = new Color32(100, 100, 100, 255);
    }
  }
}
