/*
 * An artifact with a level and an absolute finish time, stored as a Unix timestamp. Building it
 * from an estimated good turns the relative estimate into a deadline. Equality compares type, id
 * and level. SetOfGoods holds one good each for frame, hat and icon.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using UnityEngine;

using Kiss.Artifacts;
using Kiss.Utils;

namespace Kiss.Artifacts
{
    [Serializable]
    [DataContract]
    public class ExpiredGood : Artifact
    {
        [DataMember]
        public uint level = 1;

        /// <summary>
        /// -1 marks a good with no finish time, both by default and when the estimate is negative.
        /// </summary>
        [DataMember(Name = "finish_time")]
        public long finishTime = -1;

        public ExpiredGood() : base()
        {

        }

        public ExpiredGood(Artifact anotherArtifact) : base(anotherArtifact)
        {

        }

        public ExpiredGood(EstimatedGood estimatedGood, uint level = 1) : base(estimatedGood)
        {
            this.level = level;

            if(estimatedGood.estimate < 0) {
                finishTime = -1;
            } else {
                // The estimate is added to the current Unix timestamp, so a time of 1000 and an
                // estimate of 60 give a finish time of 1060.
                finishTime = (long)DateUtils.ConvertToUnixTimestamp(DateTime.UtcNow) + estimatedGood.estimate;
            }
        }

        public ExpiredGood(ExpiredGoodReadOnly readOnlyGood)
        {
            id = readOnlyGood.id;
            type = readOnlyGood.type;
            rarity = readOnlyGood.rarity;
            level = readOnlyGood.level;
            finishTime = readOnlyGood.finishTime;
        }

        public ExpiredGoodReadOnly readOnly
        {
            get
            {
                return GetSpecializedReadOnly<ExpiredGoodReadOnly>();
            }
        }

        #region Overriding Equals for correct using in List

        public override bool Equals(object obj)
        {
            if(obj is ExpiredGood) {
                return Equals(obj as ExpiredGood);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(ExpiredGood secondGood)
        {
            // Rarity and finish time are ignored, so goods that differ only in those fields
            // compare equal.
            return secondGood != null && type == secondGood.type && id == secondGood.id && level == secondGood.level;
        }

        public static bool operator ==(ExpiredGood good1, ExpiredGood good2)
        {
            // ReferenceEquals is used because == here would call this operator again. Two nulls
            // are equal, and exactly one null is unequal.
            if(ReferenceEquals(good1, null) && ReferenceEquals(good2, null)) {
                return true;
            }
            else if(!ReferenceEquals(good1, null) && !ReferenceEquals(good2, null)) {
                return good1.Equals(good2);
            }
            return false;
        }

        public static bool operator !=(ExpiredGood good1, ExpiredGood good2)
        {
            return !(good1 == good2);
        }
        #endregion
    }

    public class SetOfGoods
    {
        public ExpiredGood frame;
        public ExpiredGood hat;
        public ExpiredGood icon;
    }
}
