/*
 * Holds two requests for the action contest with no body fields of their own: one reads the
 * contest action state, the other calls the action_prepare_tour_finished_notified endpoint. Both
 * keep the base class's HTTP method.
 */
using Kiss.Utils;
namespace Kiss.ActionLeague
{  
    public class ActionContestGetRequest : Network.ServerRequestBase
    {
        public override string requestName
        {
            get
            {
                return "api/contest/get_action_state";
            }
        }
    }
    public class MainStageDialogShownRequest : Network.ServerRequestBase
    {
        public override string requestName
        {
            get
            {
                return "api/contest/action_prepare_tour_finished_notified";
            }
        }
    }
}
