/*
 * Picks one of several per-density image URLs from the current resolution name, through ToString.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Utils;
using UnityEngine;
using Resolution = Kiss.Utils.Resolution;
using Mellemex.Utils;
using Kiss.Artifacts;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class ImageUrl
    {
        /// <summary>
        /// Bound to the "2x" and "3x" keys, which cannot be C# identifiers.
        /// </summary>
        [DataMember(Name = "2x")] public string x2;
        [DataMember(Name = "3x")] public string x3;
        [DataMember] public string ldpi;
        [DataMember] public string mdpi;
        [DataMember] public string hdpi;
        [DataMember] public string xhdpi;
        [DataMember] public string xxhdpi;
        [DataMember] public string xxxhdpi;

        /// <summary>
        /// "1x" shares the mdpi URL, and any name not listed falls back to hdpi. The chosen field
        /// is returned as is, with no fallback if it is unset.
        /// </summary>
        public override string ToString()
        {
            switch (Resolution.currentName)
            {
                case "1x":
                    return mdpi;

                case "2x":
                    return x2;

                case "3x":
                    return x3;

                case "ldpi":
                    return ldpi;

                case "mdpi":
                    return mdpi;

                case "hdpi":
                    return hdpi;

                case "xhdpi":
                    return xhdpi;

                case "xxhdpi":
                    return xxhdpi;

                case "xxxhdpi":
                    return xxxhdpi;
            }
            return hdpi;
        }
    }
}
