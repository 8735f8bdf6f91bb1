/*
 * Builds a POST to api/me/editPhoto carrying a profile photo as a set of links, one per size, all
 * taken from the Photo given to the constructor. The fields are plain strings sent under their own
 * names.
 */
using Kiss.Player;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class MeEditPhoto : ServerRequestBase
    {
        public string smallUrl;
        public string mediumUrl;
        public string originalUrl;
        public string photo300;
        public string photo400;
        public string photo500;
        public string photo600;
        public string photo700;
        public string photo800;
        public string photo900;
        public string photo1000;
        
        /// <summary>
        /// Asks the photo for each size from 100 to 1000 in steps of 100; 100 goes to smallUrl, 200
        /// to mediumUrl, and originalUrl takes the same 1000 link as photo1000.
        /// </summary>
        public MeEditPhoto(Mellemex.Socnet.Photo photo)
        {
            smallUrl = photo.GetPhotoLinkBySize(100);
            mediumUrl = photo.GetPhotoLinkBySize(200);
            photo300 = photo.GetPhotoLinkBySize(300);
            photo400 = photo.GetPhotoLinkBySize(400);
            photo500 = photo.GetPhotoLinkBySize(500);
            photo600 = photo.GetPhotoLinkBySize(600);
            photo700 = photo.GetPhotoLinkBySize(700);
            photo800 = photo.GetPhotoLinkBySize(800);
            photo900 = photo.GetPhotoLinkBySize(900);
            photo1000 = photo.GetPhotoLinkBySize(1000);
            originalUrl = photo.GetPhotoLinkBySize(1000);
        }

        public override string requestName
        {
            get { return "api/me/editPhoto"; }
        }

        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post; }
        }
    }
}
