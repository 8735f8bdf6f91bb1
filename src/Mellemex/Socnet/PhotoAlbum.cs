/*
 * Holds one album's id, title, photo count and cover photo id. The cover Photo itself is attached
 * later through UpdateCoverPhoto and stays null until then. Odnoklassniki albums without a main
 * photo pass null here.
 */
using Facebook.Unity;
using Odnoklassniki;
using UnityEngine;
using Kiss.Utils;
using Mellemex.Utils;

namespace Mellemex.Socnet
{
    public class PhotoAlbum
    {
        public PhotoAlbum(string id, string title, uint count, string coverId)
        {
            this.id = id;
            this.title = title;
            this.count = count;
            this.coverId = coverId;
        }

        public string id { get; private set; }
        public string title { get; private set; }
        public uint count { get; private set; } //количество фотографий в альбоме
        public string coverId { get; private set; }
        public Photo coverPhoto { get; private set; }

        public void UpdateCoverPhoto(Photo photo)
        {
            coverPhoto = photo;
        }
    }
}
