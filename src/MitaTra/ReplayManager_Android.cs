/*
 * A recorder that always reports itself unavailable and answers every start, stop or preview call
 * at once with a "Not supported" completion; discard does nothing. ReplayManager_ReplayKit
 * inherits all of this unchanged.
 */
using UnityEngine;
using AOT;

namespace MitaTra {
	public class ReplayManager_None : ReplayManager
	{
		public override bool IsAvailable()
		{
			return false;
		}
		
		public override bool IsRecording()
		{
			return false;
		}
		
		public override void StartRecording(bool microphoneEnabled)
		{
			// The event fires synchronously inside this call, so listeners must be attached
			// beforehand.
			HandleStartRecordingFinished("Not supported");
		}
		
		public override void StopRecording()
		{
			HandleStopRecordingFinished("Not supported");
		}
		
		public override void PreviewRecording()
		{
			HandlePreviewRecordingFinished("Not supported");
		}
		
		public override void DiscardRecording()
		{
		}
	}
	
	public class ReplayManager_ReplayKit : ReplayManager_None
	{
		
	}
}
