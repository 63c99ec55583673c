/*
 * Speaks a random line from speechLines after a random delay between minDelayTime and
 * maxDelayTime, with probability chanceToSpeak, through the client blackboard, and reschedules
 * itself when repeat is set. ServerGetSpeechLine makes the same draws with no delay and returns
 * the line, or an empty string, for the server to send.
 */
using System;

public class SpeechBag : UnityEngine.MonoBehaviour {

	public string[] speechLines = new string[] { "Edit me" };
	public float chanceToSpeak = 1f;
	public float minDelayTime;
	public float maxDelayTime;
	public bool repeat;

	public bool IsSpeaking { get { return m_isInvokeActive; } }

	private int m_toPlayerUID;
	private bool m_isInvokeActive;
	private float m_delayTime;
	
	public void Speak(int toPlayerUID = 0)
	{
		m_toPlayerUID = toPlayerUID;
		
		CancelSpeak();
		m_delayTime = UnityEngine.Random.Range(minDelayTime, maxDelayTime);
		// A delay of zero or less speaks at once, without Invoke.
		if (m_delayTime <= 0f)
		{
			SendSpeech();
		}
		else
		{
			m_isInvokeActive = true;
			Invoke("SendSpeech", m_delayTime);
		}
	}

	private void SendSpeech()
	{
		if (speechLines.Length > 0)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= chanceToSpeak && Singleton<NetClient>.Instance.IsConnected) 
			{
				Singleton<NetClient>.Instance.ClientBlackboard.SendSpeech(m_toPlayerUID, speechLines[UnityEngine.Random.Range(0, speechLines.Length)], String.Empty);
			}
		}

		m_isInvokeActive = false;
		// Repeats only when minDelayTime is below maxDelayTime, so equal bounds speak once even
		// with repeat set.
		if (repeat && minDelayTime < maxDelayTime)
		{
			Speak(m_toPlayerUID);
		}
	}

	public void CancelSpeak()
	{
		CancelInvoke();
		m_isInvokeActive = false;
		m_delayTime = 0f;
	}

	public String ServerGetSpeechLine()
	{
		if (speechLines.Length > 0)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= chanceToSpeak)
			{
				return speechLines[UnityEngine.Random.Range(0, speechLines.Length)];
			}
		}
		return String.Empty;
	}
}
