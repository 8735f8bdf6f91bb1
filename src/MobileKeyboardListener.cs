/*
 * Shrinks a UI rectangle's height each frame by the on-screen keyboard height, plus a fixed gap
 * while a keyboard is showing. The keyboard height is converted from screen pixels into canvas
 * reference units. Android measures it through the app's visible window frame, and every other
 * platform uses TouchScreenKeyboard.area.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobileKeyboardListener : MonoBehaviour {

    [SerializeField]
    private RectTransform _uiRectangle;

    private AndroidJavaClass _androidJavaClass;
    private AndroidJavaObject _androidView;

    private float _startY;
    private float _canvasAspect;

    [SerializeField]
    private float _bottomOffset = 20;

	private void Start () {
        _startY = _uiRectangle.sizeDelta.y;
        // Ratio of canvas reference height to screen pixel height; e.g. reference 1920 on a
        // 960-pixel screen gives 2, so a 300-pixel keyboard counts as 600 units.
        _canvasAspect = FindObjectOfType<CanvasScaler>().referenceResolution.y / Screen.currentResolution.height;
	}
	
	private void Update () {
        float keyboardHeight = GetKeyboardHeight();
        float bottomOffset = keyboardHeight > 0 ? _bottomOffset : 0;
        // With start height 1000, keyboard 600 and gap 20 the rect becomes 380; it returns to 1000
        // when the keyboard height is 0.
        _uiRectangle.sizeDelta = new Vector2(_uiRectangle.sizeDelta.x, _startY - keyboardHeight - bottomOffset);
	}

    public int GetKeyboardHeight() {
        if (Application.platform == RuntimePlatform.Android) {
            return Mathf.RoundToInt(GetKeyboardHeightAndroid() * _canvasAspect);
        }
        return Mathf.RoundToInt(GetKeyboardHeightIOS() * _canvasAspect);
    }

    private int GetKeyboardHeightIOS() {
        return Mathf.RoundToInt(TouchScreenKeyboard.area.height);
    }

    private int GetKeyboardHeightAndroid() {
        var unityPlayer = _androidJavaClass ?? (_androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"));
        using (unityPlayer) {
            if (_androidView == null) {
                _androidView = _androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
            }
            // The Rect is a Java object that the call below fills in; the using block frees its
            // handle.
            using (var rect = new AndroidJavaObject("android.graphics.Rect")) {
                _androidView.Call("getWindowVisibleDisplayFrame", rect);
                // The keyboard height is whatever part of the screen lies outside the app's
                // visible display frame.
                return Screen.height - rect.Call<int>("height");
            }
        }
    }
}
