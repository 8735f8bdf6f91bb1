/*
 * Chat list entry carrying advert text, tagged "AdsChatMessage" to select its view.
 */
namespace Kiss.Room
{
    [System.Serializable]
    public class AdsMessageData : UI.IScrollElementData
    {
        public string text;

        public override string type
        {
            get { return "AdsChatMessage"; }
        }
    }
}
