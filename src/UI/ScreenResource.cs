/*
 * Attribute naming the scene and view type for a screen view model, as GuestsScreen declares.
 */
using System;

namespace Kiss.UI {
  [AttributeUsage(AttributeTargets.All)]
  public class ScreenResource : Attribute {

    public ScreenResource(string sceneName, Type viewType) {
      this.sceneName = sceneName;
      this.viewType = viewType;
    }

    public string sceneName { get; private set; }
    public Type viewType { get; private set; }
  }
}
