/*
 * Stand-in for UnityEngine.WWW (the engine is not here): a real HTTP GET through HttpClient, running in the
 * background; a coroutine that yields it waits until it is done.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly Task<byte[]> m_Task;

		public WWW(string url)
		{
			try
			{
				m_Task = s_Client.GetByteArrayAsync(url);
			}
			catch (Exception e)
			{
				m_Task = Task.FromException<byte[]>(e);
			}
		}

		public bool isDone { get { return m_Task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
	}
}
