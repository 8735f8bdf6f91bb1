/*
 * Wraps one social-network photo as scroll element data with the type key "PhotoItem".
 */
using Mellemex.Socnet;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotoItemData : IScrollElementData
	{
		public Photo photo;
		public PhotoItemData(Photo photo)
		{
			this.photo = photo;
		}
		public override string type
		{
			get
			{
				return "PhotoItem";
			}
		}

	}
}
