/*
 * Artifact view that adds level and finishTime. Both are read through _expiredGood, which casts
 * the wrapped object with as and so is null for any other type.
 */
using Kiss.Utils;

namespace Kiss.Artifacts
{
    public class ExpiredGoodReadOnly : ArtifactReadOnly
    {
        public ExpiredGoodReadOnly() : base() 
        {

        }

        public uint level
        {
            get
            {
                return _expiredGood.level;
            }
        }

        public long finishTime
        {
            get
            {
                return _expiredGood.finishTime;
            }
        }

        protected ExpiredGood _expiredGood
        {
            get
            {
                return _object as ExpiredGood;
            }
        }
    }
}
