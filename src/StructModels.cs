/*
 * Holds two small models used with the magic box controller. MagicBoxData carries the filter, pack
 * list, source place and needUpdateTime flag to the dialog, and its values are set only in the
 * constructor. ButtonState stores whether a pack button is active and calls onStateChanged on
 * every assignment, even when the value does not change.
 */
using System.Collections.Generic;
using Kiss.UI.Dialogs.MagicBoxes;


namespace Kiss
{
    public class MagicBoxData
    {
        public MagicBoxesController.PackFilter packFilter { get; private set; }
        public List<MagicBoxPackData> packs { get; private set; }
        public string place { get; private set; }
        public bool needUpdateTime { get; private set; }

        public MagicBoxData(MagicBoxesController.PackFilter packFilter, List<MagicBoxPackData> packs, string place = "", bool needUpdateTime = false)
        {
            this.packFilter = packFilter;
            this.packs = packs;
            this.place = place;
            this.needUpdateTime = needUpdateTime;
        }
    }

    public class ButtonState
    {
        public MagicBoxesController.PackFilter packFilter { get; private set; }

        bool _isActive = true;
        public bool isActive
        {
            get {
                return _isActive;
            }
            set {
                _isActive = value;
                if (onStateChanged != null) {
                    onStateChanged(value);
                }
            }
        }

        public System.Action<bool> onStateChanged;


        public ButtonState(MagicBoxesController.PackFilter packFilter)
        {
            this.packFilter = packFilter;
            // Set through the property, but onStateChanged is still null at this point, so no
            // listener runs.
            isActive = true;
        }
    }

}
