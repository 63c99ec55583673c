/*
 * Stand-in for UnityEngine.WWW (the engine is not here): a real HTTP GET through HttpClient, running in the
 * background; a coroutine that yields it waits until it is done.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly Task<byte[]> m_Task;

		public WWW(string url)
		{
			this.url = url;
			m_Task = s_Client.GetByteArrayAsync(url);
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return m_Task.IsFaulted ? m_Task.Exception.GetBaseException().Message : m_Task.IsCanceled ? "cancelled" : null; } }
		public byte[] bytes { get { return m_Task.IsCompletedSuccessfully ? m_Task.Result : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public void Dispose() { }
	}
}
