/*
 * Base record for a cosmetic item: a string id, a numeric rarity and a Type of frames, hats or
 * icons, written to JSON as those strings. Copy constructors build a new Artifact from another
 * Artifact or from its read-only view. Subclasses such as EstimatedGood, ExpiredGood and
 * InventoryItem reuse these constructors.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Kiss.Utils;

namespace Kiss.Artifacts
{
    [Serializable]
    [DataContract]
    public class Artifact : ReadOnlyProvider<ArtifactReadOnly>
    {
        public static string vipIconId = "15";

        [JsonConverter(typeof(StringEnumConverter))]
        public enum Type
        {
            [EnumMember(Value = "frames")]
            Frames,
            [EnumMember(Value = "hats")]
            Hats,
            [EnumMember(Value = "icons")]
            Icons
        }

        [DataMember]
        public uint rarity;

        [DataMember]
        public string id;

        [DataMember]
        public Type type;

        public Artifact()
        {

        }

        public Artifact(Artifact anotherArtifact)
        {
            // A null source leaves the defaults: null id, rarity 0 and type Frames.
            if(anotherArtifact != null)
            {
                id = anotherArtifact.id;
                type = anotherArtifact.type;
                rarity = anotherArtifact.rarity;
            }
        }

        /// <summary>
        /// The view is read through its getters directly, so it must not be null.
        /// </summary>
        public Artifact(ArtifactReadOnly anotherArtifact)
        {
            id = anotherArtifact.id;
            type = anotherArtifact.type;
            rarity = anotherArtifact.rarity;
        }
    }
}
