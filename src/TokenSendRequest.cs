using Kiss.Network;
using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
public class TokenSendRequest : ServerRequestBase
{
	/// <summary>
	/// The only field serialized. It is sent with the base class HTTP method.
	/// </summary>
	public string token;

	public override string requestName { get { return "api/user/notificationToken"; } }
}
