/*
 * Artifact with an estimate that is added to the current Unix timestamp to give a finish time.
 * ExpiredGood's constructor uses the same sum to fix that time once.
 */
using System;
using System.Runtime.Serialization;

using Kiss.Artifacts;
using Kiss.Utils;

namespace Kiss.Artifacts
{
    [Serializable]
    [DataContract]    
    public class EstimatedGood : Artifact
    {
        [DataMember]
        public long estimate;

        public EstimatedGood()
        {
            
        }

        public EstimatedGood(Artifact anotherArtifact) : base(anotherArtifact)
        {

        }

        public EstimatedGood(ArtifactReadOnly anotherArtifact) : base(anotherArtifact)
        {

        }

        /// <summary>
        /// Recomputed from the clock on each read, so it keeps moving forward. For example, a
        /// timestamp of 1000 and an estimate of 60 give 1060.
        /// </summary>
        public long finishTime
        {
            get {
                return (long)DateUtils.ConvertToUnixTimestamp(DateTime.UtcNow) + estimate;
            }
        }

        /// <summary>
        /// Returns this item's view, typed as EstimatedGoodReadOnly, through the base helper.
        /// </summary>
        public EstimatedGoodReadOnly readOnly
        {
            get
            {
                return GetSpecializedReadOnly<EstimatedGoodReadOnly>();
            }
        }
    }
}
