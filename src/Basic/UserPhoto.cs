/*
 * Holds links to one user picture at sizes 100 through 1000 plus an original. Each link is
 * serialized under its size as the key. It is built from a single URL or from a social-network
 * Photo. GetPhoto picks the link for a requested size, and Equals compares the sized links.
 */
using System.Runtime.Serialization;
using Mellemex.Socnet;

namespace Kiss.Basic
{
    [System.Serializable]
    [DataContract]
    public class UserPhoto
    {
        public UserPhoto()
        {}

        /// <summary>
        /// Uses the one URL for every size slot and for the original.
        /// </summary>
        public UserPhoto(string url)
        {
            this.x100 = url;
            this.x200 = url;
            this.x300 = url;
            this.x400 = url;
            this.x500 = url;
            this.x600 = url;
            this.x700 = url;
            this.x800 = url;
            this.x900 = url;
            this.x1000 = url;
            this.original = url;
        }

        public UserPhoto(Photo socnetPhoto)
        {
            this.x100 = socnetPhoto.GetPhotoLinkBySize(100);
            this.x200 = socnetPhoto.GetPhotoLinkBySize(200);
            this.x300 = socnetPhoto.GetPhotoLinkBySize(300);
            this.x400 = socnetPhoto.GetPhotoLinkBySize(400);
            this.x500 = socnetPhoto.GetPhotoLinkBySize(500);
            this.x600 = socnetPhoto.GetPhotoLinkBySize(600);
            this.x700 = socnetPhoto.GetPhotoLinkBySize(700);
            this.x800 = socnetPhoto.GetPhotoLinkBySize(800);
            this.x900 = socnetPhoto.GetPhotoLinkBySize(900);
            this.x1000 = socnetPhoto.GetPhotoLinkBySize(1000);
            // The original slot is filled with the size-1000 link, because the Photo is queried
            // only by size.
            this.original = socnetPhoto.GetPhotoLinkBySize(1000);
        }

        /// <summary>
        /// Serialized keys are the bare sizes "100" to "1000" and "orig".
        /// </summary>
        [DataMember(Name="100")]
        public string x100 { get; private set; }
        [DataMember(Name="200")]
        public string x200 { get; private set; }
        [DataMember(Name="300")]
        public string x300 { get; private set; }
        [DataMember(Name="400")]
        public string x400 { get; private set; }
        [DataMember(Name="500")]
        public string x500 { get; private set; }
        [DataMember(Name="600")]
        public string x600 { get; private set; }
        [DataMember(Name="700")]
        public string x700 { get; private set; }
        [DataMember(Name="800")]
        public string x800 { get; private set; }
        [DataMember(Name="900")]
        public string x900 { get; private set; }
        [DataMember(Name="1000")]
        public string x1000 { get; private set; }
        [DataMember(Name="orig")]
        public string original { get; private set; }

        /// <summary>
        /// Returns the link of the next size bucket above the request. Size 150 gives x200, 999
        /// gives x1000, and 1000 or more gives original. Anything under 100, negatives included,
        /// gives x100.
        /// </summary>
        public string GetPhoto(int size)
        {
            if (size < 100)
                return x100;
            else if (size < 200)
                return x200;
            else if (size < 300)
                return x300;
            else if (size < 400)
                return x400;
            else if (size < 500)
                return x500;
            else if (size < 600)
                return x600;
            else if (size < 700)
                return x700;
            else if (size < 800)
                return x800;
            else if (size < 900)
                return x900;
            else if (size < 1000)
                return x1000;
            return original;            
        }

        /// <summary>
        /// Only objects of exactly the same runtime type can be equal, so a subclass instance never
        /// equals a UserPhoto. The original link is not compared.
        /// </summary>
        public override bool Equals(object otherObj)
        {
            if (otherObj == null || otherObj.GetType() != this.GetType())
                return false;
            UserPhoto other = otherObj as UserPhoto;
            return x100 == other.x100 && x200 == other.x200
                && x300 == other.x300 && x400 == other.x400
                && x500 == other.x500 && x600 == other.x600
                && x700 == other.x700 && x800 == other.x800
                && x900 == other.x900 && x1000 == other.x1000;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
