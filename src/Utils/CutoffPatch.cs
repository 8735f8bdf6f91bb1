/*
 * Sets a strip to 44 units tall and keeps it active only when SystemInfoEx.IsIPhoneX is true.
 * SetColor paints its ImageEx black for the room, lobby and wheel-of-fortune screens or a null
 * type, and white for any other type.
 */
using Kiss.UI;
using Kiss.UI.Room;
using Kiss.UI.WheelOfFortune;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.Utils
{
    public class CutoffPatch : MonoBehaviour
    {
        ImageEx _bg;

        void Awake()
        {
            // Deactivation here does not end Awake, so the size is still set.
            gameObject.SetActive(SystemInfoEx.IsIPhoneX());
            _bg = GetComponent<ImageEx>();
            SetSize();
        }

        void SetSize()
        {
            RectTransform self = (RectTransform) transform;
            self.sizeDelta = new Vector2(self.sizeDelta.x, 44);
        }

        void SetColor(System.Type type = null)
        {
            if (type == typeof(RoomScreen) || type == typeof(LobbyScreen) || type == typeof(WheelOfFortuneScreen) ||
                type == null)
            {
                _bg.color = Color.black;
            }
            else
            {
                _bg.color = Color.white;
            }
        }
    }
}
