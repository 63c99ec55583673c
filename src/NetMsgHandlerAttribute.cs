/*
 * Marks a method as the handler of one net message type; NetMsgRouter finds the marked methods of
 * NetClient and NetServer and calls them with the message's arguments.
 */
using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class NetMsgHandlerAttribute : Attribute
{
	public NetMessageType MessageType { get; private set; }

	public NetMsgHandlerAttribute(NetMessageType messageType)
	{
		MessageType = messageType;
	}
}
