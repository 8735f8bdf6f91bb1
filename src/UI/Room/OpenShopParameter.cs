/*
 * Groups a target UI name and two flags into one parameter object.
 */
namespace Kiss.UI.Room
{
    public class OpenShopParameter
    {
        public string targetUi;
        public bool openCollection;
        public bool isSelf;
    }
}
