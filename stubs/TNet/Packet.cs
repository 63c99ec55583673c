/*
 * Stand-in for TNet's packet codes (TNet is an Asset-Store library, not served by a registry).
 * Only the codes this replacement's client and server exchange, plus the game's two custom raw codes:
 * RequestRaw carries a client's message frame to the server, ResponseRaw (251, the key the game's
 * client registers in TNManager.client.packetHandlers) carries a server frame to the clients.
 */
namespace TNet
{
	public enum Packet : byte
	{
		Empty,
		Error,
		Disconnect,
		RequestID,
		ResponseID,
		RequestJoinChannel,
		ResponseJoinChannel,
		RequestLeaveChannel,
		ResponseLeaveChannel,

		RequestRaw = 250,
		ResponseRaw = 251,
	}
}
