/*
 * Adds two debug console commands to this component. Each one passes a fake socket message to
 * BackendConnection.SendFakeSocketMessageSelf.
 */
using Kiss.Network;
using Opencoding.CommandHandlerSystem;
using UnityEngine;

public class ConsoleCommandsHelper : MonoBehaviour
{
	[SerializeField] private BackendConnection bc;

	// Use this for initialization
	void Start()
	{
		// Registers this object's CommandHandler methods once the component starts. bc must be
		// assigned in the inspector before either command runs.
		CommandHandlers.RegisterCommandHandlers(this);
	}

	[CommandHandler(Description = "This commmand may start a nuclear war. Use with caution.")]
	public void SendFakeSocketMessageSelf(string msg = "Fuck You!")
	{
		bc.SendFakeSocketMessageSelf(msg);
	}

	[CommandHandler(Description = "Sends message to change league widget on the top to supervip promo")]
	public void SuperVipChangeWidget()
	{
		// Sends a hard-coded JSON message whose id and method are widget.change, with widgetType
		// set to supervip.
		bc.SendFakeSocketMessageSelf("{\"version\":1,\"id\":\"widget.change\",\"method\":\"widget.change\",\"data\":{\"widgetType\":\"supervip\"}}");
	}
}
