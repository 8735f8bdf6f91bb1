/*
 * POST request that records which popup was shown, named in popup. The class sits in the global
 * namespace, not Kiss.Network.
 */
using Kiss.Network;
using Kiss.Utils;
using Newtonsoft.Json;

public class ShownPopupSaveRequest : ServerRequestBase
{
	public override string requestName { get { return "api/popup/save_shown"; } }

	[JsonIgnore]
	public override HTTPMethod httpMethod { get { return HTTPMethod.Post; } }

	public string popup;
}
