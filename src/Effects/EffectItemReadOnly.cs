/*
 * Read-only view over an EffectItem that exposes its id, name, usage count, duration and type. It
 * also maps each EffectType to the snake_case key that names its list in EffectsList's JSON.
 */
using Kiss.Utils;

namespace Kiss.Effects
{
    public class EffectItemReadOnly : ReadOnlyBase<EffectItem>
    {
        public EffectItemReadOnly() : base()
        {

        }

        public int effectId
        {
            get
            {
                return _object.effectId;
            }
        }

        public string effectName
        {
            get
            {
                return _object.effectName;
            }
        }

        public int countUsages
        {
            get
            {
                return _object.countUsages;
            }
        }

        public int duration
        {
            get
            {
                return _object.duration;
            }
        }

        public EffectType type
        {
            get
            {
                return _object.type;
            }
        }

        /// <summary>
        /// Instance form that passes the wrapped item's type to the static overload.
        /// </summary>
        public string GetTypeString()
        {
            return GetTypeString(_object.type);
        }

        /// <summary>
        /// Maps RoomEnter, RoomExit and MoveToCenter to room_enter_effect, room_exit_effect and
        /// move_to_center_effect; any other value also yields room_enter_effect.
        /// </summary>
        public static string GetTypeString(EffectType type)
        {
            switch (type)
            {
                case EffectType.RoomEnter:
                    return "room_enter_effect";
                case EffectType.RoomExit:
                    return "room_exit_effect";
                case EffectType.MoveToCenter:
                    return "move_to_center_effect";
                default:
                    return "room_enter_effect";
            }
        }
    }
}
