/*
 * Maps a progress value t onto the range between two floats, either linearly or along a quintic
 * ease-out curve.
 */
using UnityEngine;

public static class Easing {
  public enum EasingType {
    Linear,
    Quintic,
  }

  public static float Get(float t, float from, float to, EasingType easing) {
    switch (easing) {
      case EasingType.Linear: return Linear(t, from, to);
      case EasingType.Quintic: return QuintEaseOut(t, from, to);
      default: {
        return Linear(t, from, to);
      }
    }
  }

  public static float Linear(float t, float from, float to) {
    return Mathf.Lerp(from, to, t);
  }

  /// <summary>
  /// Shifting t down by one gives (t-1)^5+1, which runs from 0 at t=0 to 1 at t=1; t=0.5 gives
  /// 0.96875, so easing 0 to 10 yields 9.6875.
  /// </summary>
  public static float QuintEaseOut(float t, float from, float to) {
    t--;
    return (to - from) * (t * t * t * t * t + 1) + from;
  }
}
