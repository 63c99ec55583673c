/*
 * Calls the [NetMsgHandler] methods of a target (public or private) for the net messages it is given.
 * Arguments arrive as they were sent: a byte sent for an enum parameter becomes that enum, a
 * message with no arguments may come as null, and a message type with no handler is ignored.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class NetMsgRouter
{
	private Dictionary<byte, TNet.CachedFunc> m_handlers = new Dictionary<byte, TNet.CachedFunc>();

	/// <summary>
	/// Finds the handlers declared on the target's class and its base classes; a derived class's
	/// handler for a type hides a base class's one.
	/// </summary>
	public void InitNetMsgHandlers(object target)
	{
		m_handlers.Clear();

		for (Type type = target.GetType(); type != null; type = type.BaseType) {
			MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			foreach (MethodInfo method in methods) {
				NetMsgHandlerAttribute attr = (NetMsgHandlerAttribute)Attribute.GetCustomAttribute(method, typeof(NetMsgHandlerAttribute), false);
				if (attr == null) {
					continue;
				}

				byte id = (byte)attr.MessageType;
				if (!m_handlers.ContainsKey(id)) {
					TNet.CachedFunc func = new TNet.CachedFunc();
					func.id = id;
					func.obj = target;
					func.func = method;
					func.parameters = method.GetParameters();
					m_handlers[id] = func;
				}
			}
		}
	}

	/// <summary>
	/// Calls the target's handler for the message type with the arguments; does nothing for a type
	/// without a handler, and warns and drops a message whose argument count doesn't match.
	/// </summary>
	public void Route(object target, NetMessageType messageType, object[] args)
	{
		TNet.CachedFunc func;
		if (!m_handlers.TryGetValue((byte)messageType, out func)) {
			return;
		}

		int count = (args != null) ? args.Length : 0;
		if (count != func.parameters.Length) {
			Debug.LogWarning("[NetMsgRouter] " + messageType + " expects " + func.parameters.Length + " arguments, got " + count);
			return;
		}

		object[] callArgs = null;
		if (count > 0) {
			// copied, as the arguments may sit in a shared read buffer
			callArgs = new object[count];
			for (int i = 0; i < count; i++) {
				Type paramType = func.parameters[i].ParameterType;
				object arg = args[i];
				if (paramType.IsEnum && arg != null && arg.GetType() != paramType) {
					arg = Enum.ToObject(paramType, arg);
				}
				callArgs[i] = arg;
			}
		}

		func.func.Invoke(target, callArgs);
	}
}
