/*
 * Attribute pairing a dialog with a prefab name and a view type, both set only through its
 * constructor.
 */
using System;

namespace Kiss.UI {
  [AttributeUsage(AttributeTargets.All)]
  public class DialogResource : Attribute {
    public DialogResource(string prefabName, Type viewType) {
      this.prefabName = prefabName;
      this.viewType = viewType;
    }

    public string prefabName { get; private set; }
    public Type viewType { get; private set; }
  }
}
