/*
 * A simulated recorder that steps a state machine through None, StartingRecording, Recording,
 * StoppingRecording and back to None, or from None to PreviewingRecording and back. Update ticks
 * the machine, which passes the current state and elapsed times to OnStateUpdated; once a step's
 * real-time delay has passed, the state advances and the matching finished event fires with the
 * configured error. A request made in the wrong state fails immediately with text naming the
 * machine.
 */
using UnityEngine;
using AOT;

namespace MitaTra {
	public class ReplayManager_Test : ReplayManager
	{
		private enum State
		{
			None,
			StartingRecording,
			Recording,
			StoppingRecording,
			PreviewingRecording
		}
	
		private SimpleStateMachine<State>	m_stateMachine 				= new SimpleStateMachine<State>();
		
		/// <summary>
		/// Affects only IsAvailable; the recording calls still run when this is false.
		/// </summary>
		public bool							testEnabled					= true;
		public float						startRecordingDelay			= 1;
		public float						stopRecordingDelay			= 0.5f;
		public float						previewRecordingDelay		= 2;
		/// <summary>
		/// A non-empty start error returns the machine to None instead of Recording; stop and
		/// preview errors are only reported, and the state returns to None either way.
		/// </summary>
		public string						startRecordingError			= null;
		public string						stopRecordingError			= null;
		public string						previewRecordingError		= null;
		
		private bool						m_hasTestRecording			= false;
		
		public override bool IsAvailable()
		{
			return testEnabled;
		}
		
		public override bool IsRecording()
		{
			return m_stateMachine.State == State.Recording;
		}
		
		public override void StartRecording(bool microphoneEnabled)
		{
			if (m_stateMachine.State != State.None)
			{
				HandleStartRecordingFinished("Invalid test state: " + m_stateMachine.State);
				return;
			}
			
			m_stateMachine.SetState(State.StartingRecording);
		}
	
		public override void StopRecording()
		{
			if (m_stateMachine.State != State.Recording)
			{
				HandleStopRecordingFinished("Invalid test state: " + m_stateMachine.State);
				return;
			}
			
			// A recording counts as available as soon as stopping begins, before the stop delay
			// ends.
			m_hasTestRecording = true;
			m_stateMachine.SetState(State.StoppingRecording);
		}
		
		public override void PreviewRecording()
		{
			if (m_stateMachine.State != State.None)
			{
				HandlePreviewRecordingFinished("Invalid test state: " + m_stateMachine.State);
				return;
			}
			
			if (!m_hasTestRecording)
			{
				HandlePreviewRecordingFinished("No test recording to preview");
				return;
			}
			
			m_stateMachine.SetState(State.PreviewingRecording);
		}
		
		public override void DiscardRecording()
		{
			m_hasTestRecording = false;
		}
		
		private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
		{
			switch(state)
			{
			case State.StartingRecording:
				if (stateRealTime >= startRecordingDelay)
				{
					// Example: with a delay of 1 and a null error, after 1 s of real time the
					// state becomes Recording and the event fires with null. The state is set
					// before the event, so a handler calling IsRecording sees the new state.
					m_stateMachine.SetState(!string.IsNullOrEmpty(startRecordingError) ? State.None : State.Recording);
					HandleStartRecordingFinished(startRecordingError);
				}
				break;
			case State.StoppingRecording:
				if (stateRealTime >= stopRecordingDelay)
				{
					m_stateMachine.SetState(State.None);
					HandleStopRecordingFinished(stopRecordingError);
				}
				break;
			case State.PreviewingRecording:
				if (stateRealTime >= previewRecordingDelay)
				{
					m_stateMachine.SetState(State.None);
					HandlePreviewRecordingFinished(previewRecordingError);
				}
				break;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
			m_stateMachine.StateUpdated += OnStateUpdated;
		}
		
		private void Update()
		{
			m_stateMachine.UpdateState();
		}
	}
}
