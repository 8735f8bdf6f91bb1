/*
 * Artifact with display data: whether it splits by sex, idle and special animation frame counts,
 * an inverse flag and a language list, under snake_case JSON names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Kiss.Artifacts;

namespace Kiss.Artifacts
{
    [Serializable]
    [DataContract]
    public class InventoryItem : Artifact
    {
        [DataMember(Name = "split_sex")]
        public bool splitSex;

        [DataMember(Name = "still_count")]
        public int idleAnimationFramesCount;

        [DataMember(Name="active_count")]
        public int specialAnimationFramesCount;

        [DataMember(Name="inverse")]
        public bool isInverse;

        [DataMember]
        public List<string> languages;

        /// <summary>
        /// True when either frame count is nonzero. For example, idle 0 and special 50 counts as
        /// animated, but both 0 does not.
        /// </summary>
        public bool isAnimated {
            get {
                return idleAnimationFramesCount != 0 || specialAnimationFramesCount != 0;
            }
        }

        /// <summary>
        /// New items start with 50 frames of each kind, so they count as animated, and their
        /// language list holds only en.
        /// </summary>
        public InventoryItem() : base()
        {
            idleAnimationFramesCount = 50;
            specialAnimationFramesCount = 50;
            languages = new List<string>() {"en"};
        }

        /// <summary>
        /// Copies only the base Artifact fields, so the frame counts stay 0 and languages stays
        /// null.
        /// </summary>
        public InventoryItem(Artifact anotherArtifact) : base(anotherArtifact)
        {

        }

        public InventoryItemReadOnly readOnly
        {
            get
            {
                return GetSpecializedReadOnly<InventoryItemReadOnly>();
            }
        }        
    }
}
