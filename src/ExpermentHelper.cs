/*
 * Answers whether the player is in an experiment's target group, or in the experiment at all. It
 * looks up the experiment type in the experiments map of the GameConfig singleton and reads one
 * flag from the entry it finds.
 */
using Kiss.Config;
using Mellemex.Utils;

public class ExpermentHelper
{
    /// <summary>
    /// A null experiments map or an unknown experimentType both give false.
    /// </summary>
    public static bool InTargetGroup(string experimentType)
    {
        var result = false;
        
        ExperimentConfig experiment = null;
        if (SingletonMonoBehaviour<GameConfig>.instance.experiments != null)
        {
            SingletonMonoBehaviour<GameConfig>.instance.experiments.TryGetValue(experimentType, out experiment);
        }

        if (experiment != null)
        {
            result = experiment.isTarget;
        }

        return result;
    }
    
    /// <summary>
    /// Same lookup as InTargetGroup, but reads inExperiment instead of isTarget.
    /// </summary>
    public static bool InExperiment(string experimentType)
    {
        var result = false;
        
        ExperimentConfig experiment = null;
        if (SingletonMonoBehaviour<GameConfig>.instance.experiments != null)
        {
            SingletonMonoBehaviour<GameConfig>.instance.experiments.TryGetValue(experimentType, out experiment);
        }

        if (experiment != null)
        {
            result = experiment.inExperiment;
        }

        return result;
    }
}
