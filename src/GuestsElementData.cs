/*
 * Scroll-list item data wrapping one Guest, tagged with type "GuestsElement".
 */
using Kiss.Player;

public class GuestsElementData : Kiss.UI.IScrollElementData {
  public Guest userInfo;
  public override string type {
    get {
      return "GuestsElement";
    }
  }    
}
