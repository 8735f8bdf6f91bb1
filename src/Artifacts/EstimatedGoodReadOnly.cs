/*
 * Artifact view that adds estimate, casting the wrapped object to EstimatedGood on each read.
 */
using Kiss.Utils;

namespace Kiss.Artifacts
{
    public class EstimatedGoodReadOnly : ArtifactReadOnly
    {
        public EstimatedGoodReadOnly() : base() 
        {

        }

        public long estimate
        {
            get
            {
                return (_object as EstimatedGood).estimate;
            }
        }
    }
}
