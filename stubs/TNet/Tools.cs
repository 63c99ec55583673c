/*
 * Stand-in for TNet's Tools: turns an address typed or discovered by the game ("host" or "host:port",
 * a literal IP or a host name) into an endpoint. Part of the TNet replacement in stubs/TNet.
 */
using System.Net;
using System.Net.Sockets;

namespace TNet
{
	public static class Tools
	{
		/// <summary>
		/// Resolve "address[:port]" to an endpoint, using defaultPort when no port is given.
		/// Returns null when the address can't be resolved.
		/// </summary>

		static public IPEndPoint ResolveEndPoint (string address, int defaultPort)
		{
			if (string.IsNullOrEmpty(address)) return null;

			string host = address.Trim();
			int port = defaultPort;

			// "host:port", leaving a bare IPv6 literal (several colons) alone
			int colon = host.LastIndexOf(':');
			if (colon > 0 && host.IndexOf(':') == colon)
			{
				int parsed;
				if (int.TryParse(host.Substring(colon + 1), out parsed)) port = parsed;
				host = host.Substring(0, colon);
			}

			IPAddress ip;
			if (IPAddress.TryParse(host, out ip)) return new IPEndPoint(ip, port);

			try
			{
				IPAddress[] list = Dns.GetHostAddresses(host);
				foreach (IPAddress a in list)
					if (a.AddressFamily == AddressFamily.InterNetwork) return new IPEndPoint(a, port);
				if (list.Length > 0) return new IPEndPoint(list[0], port);
			}
			catch (SocketException) { }
			return null;
		}
	}
}
