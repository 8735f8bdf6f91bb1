/*
 * Turns photos from VKontakte, Facebook and Odnoklassniki into one Photo type that holds a list of
 * size and link pairs. Each constructor adds its entries in ascending size order.
 * GetPhotoLinkBySize depends on that order: it returns the first link larger than the wanted size
 * and falls back to the largest. GetSizeInPixels supplies the wanted size by measuring the
 * on-screen width of a RectTransform. OdnoklassnikiPhoto is the shape Newtonsoft fills from OK
 * JSON replies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Kiss.Utils;

namespace Mellemex.Socnet
{
    public class OdnoklassnikiPhoto
    {
        public OdnoklassnikiPhoto()
        {

        }

        /// <summary>
        /// JsonProperty lets Newtonsoft set these private setters during deserialization;
        /// properties absent from the JSON stay null.
        /// </summary>
        [JsonProperty]
        public string id { get;  private set; }
        [JsonProperty]
        public string pic1024x768{ get; private set; }
        [JsonProperty]
        public string pic640x480 { get; private set; }
        [JsonProperty]
        public string pic320min { get; private set; }
        [JsonProperty]
        public string pic240min { get; private set; }
        [JsonProperty]
        public string pic190x190 { get; private set; }
        [JsonProperty]
        public string pic180min { get; private set; }
        [JsonProperty]
        public string pic128max { get; private set; }
        [JsonProperty]
        public string pic128x128 { get; private set; }
    } 

    public class Photo
    {
        /// <summary>
        /// Creates a photo with no sizes, for which GetPhotoLinkBySize returns null.
        /// </summary>
        public Photo(string id) 
        {
            this.id = id;
            photoData = new List<PhotodData>();
        }

        public Photo(VkontaktePhoto vkPhoto)
        {
            this.id = vkPhoto.id.ToString();
            photoData = new List<PhotodData>();
            if(vkPhoto.photo75 != null)
                photoData.Add(new PhotodData(75, vkPhoto.photo75));
            if (vkPhoto.photo130 != null)
                photoData.Add(new PhotodData(130, vkPhoto.photo130));
            if (vkPhoto.photo604 != null)
                photoData.Add(new PhotodData(604, vkPhoto.photo604));
            if (vkPhoto.photo807 != null)
                photoData.Add(new PhotodData(807, vkPhoto.photo807));
            if (vkPhoto.photo1280 != null)
                photoData.Add(new PhotodData(1280, vkPhoto.photo1280));
        }

        public Photo(FacebookPhoto fbPhoto)
        {
            this.id = fbPhoto.id;
            photoData = new List<PhotodData>();
            // Find returns the first matching image, or null if none matches. The 130 entry
            // accepts any image with a side of at most 130, while the others need a side of
            // exactly 225, 320, 480, 540 or 960.
            FacebookPhotoLink photo130 = fbPhoto.images.Find(delegate (FacebookPhotoLink link) { return link.height <= 130 || link.width <= 130; });
            FacebookPhotoLink photo225 = fbPhoto.images.Find(delegate (FacebookPhotoLink link) { return link.height == 225 || link.width == 225; });
            FacebookPhotoLink photo320 = fbPhoto.images.Find(delegate (FacebookPhotoLink link) { return link.height == 320 || link.width == 320; });
            FacebookPhotoLink photo480 = fbPhoto.images.Find(delegate (FacebookPhotoLink link) { return link.height == 480 || link.width == 480; });
            FacebookPhotoLink photo540 = fbPhoto.images.Find(delegate (FacebookPhotoLink link) { return link.height == 540 || link.width == 540; });
            FacebookPhotoLink photo960 = fbPhoto.images.Find(delegate (FacebookPhotoLink link) { return link.height == 960 || link.width == 960; });

            if(photo130 != null)
                photoData.Add(new PhotodData(130, photo130.source));
            if(photo225 != null)
                photoData.Add(new PhotodData(225, photo225.source));
            if(photo320 != null)
                photoData.Add(new PhotodData(320, photo320.source));
            if(photo480 != null)
                photoData.Add(new PhotodData(480, photo480.source));
            if(photo540 != null)
                photoData.Add(new PhotodData(540, photo540.source));
            if(photo960 != null)
                photoData.Add(new PhotodData(960, photo960.source));
        }

        /// <summary>
        /// Each OK size is keyed by its smaller side, so pic640x480 is stored as 480 and
        /// pic1024x768 as 768. pic240min, pic180min and pic128max are not used.
        /// </summary>
        public Photo(OdnoklassnikiPhoto okPhoto)
        {
            this.id = okPhoto.id;
            photoData = new List<PhotodData>();
            if (okPhoto.pic128x128 != null)
                photoData.Add(new PhotodData(128, okPhoto.pic128x128));
            if (okPhoto.pic190x190 != null)
                photoData.Add(new PhotodData(190, okPhoto.pic190x190));
            if (okPhoto.pic320min != null)
                photoData.Add(new PhotodData(320, okPhoto.pic320min));
            if (okPhoto.pic640x480 != null)
                photoData.Add(new PhotodData(480, okPhoto.pic640x480));
            if (okPhoto.pic1024x768 != null)
                photoData.Add(new PhotodData(768, okPhoto.pic1024x768));
        }

        public string id { get; private set; }

        /// <summary>
        /// Returns the link of the first entry whose size is strictly greater than size. For an OK
        /// photo with all five sizes, 300 gives the 320 link, 320 gives the 480 link, and 1000
        /// falls back to the 768 link.
        /// </summary>
        public string GetPhotoLinkBySize(uint size)
        {
            foreach (var data in photoData)
            {
                if (data.size > size)
                    return data.link;
            }
            if (photoData != null && photoData.Count > 0)
                return photoData[photoData.Count - 1].link;
            return null;
        }

        /// <summary>
        /// Projects the rect's left and right x edges, at y and z of 0, through Camera.main and
        /// returns the absolute screen-x distance truncated to uint. For example, edges landing at
        /// x 100 and 356 give 256.
        /// </summary>
        public uint GetSizeInPixels(RectTransform rectTransform)
        {
            Rect rect = rectTransform.GetWorldRect();
            return (uint) Mathf.Abs(Camera.main.WorldToScreenPoint(new Vector3(rect.xMin, 0.0f, 0.0f)).x - Camera.main.WorldToScreenPoint(new Vector3(rect.xMax, 0.0f, 0.0f)).x);
        }

        List<PhotodData> photoData;
    }

    /// <summary>
    /// A size and link pair, set once in the constructor and read by GetPhotoLinkBySize.
    /// </summary>
    public class PhotodData
    {
        public PhotodData(uint size, string link)
        {
            this.size = size;
            this.link = link;
        }
        public uint size { get; private set; }
        public string link { get; private set; }
    }
  
}
