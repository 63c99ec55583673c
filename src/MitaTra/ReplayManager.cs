/*
 * An abstract gameplay-recording interface exposed as a Singleton. Implementations report the end
 * of start, stop and preview through static Action<string> events that carry error text, which the
 * test version leaves null on success.
 */
using UnityEngine;
using System;
using AOT;

namespace MitaTra {
	public abstract class ReplayManager : Singleton<ReplayManager>
	{
		public static Action<string>	StartRecordingFinished;
		public static Action<string>	StopRecordingFinished;
		public static Action<string>	PreviewRecordingFinished;
			
		public abstract bool IsAvailable();
		
		public abstract bool IsRecording();

		public abstract void StartRecording(bool microphoneEnabled);
		
		public abstract void StopRecording();
		
		public abstract void PreviewRecording();
		
		public abstract void DiscardRecording();
		
		/// <summary>
		/// These helpers let subclasses raise the static events safely when no listener is
		/// attached.
		/// </summary>
		protected void HandleStartRecordingFinished(string error)
		{
			if (StartRecordingFinished != null)
			{
				StartRecordingFinished(error);
			}
		}
		
		protected void HandleStopRecordingFinished(string error)
		{	
			if (StopRecordingFinished != null)
			{
				StopRecordingFinished(error);
			}
		}
		
		protected void HandlePreviewRecordingFinished(string error)
		{	
			if (PreviewRecordingFinished != null)
			{
				PreviewRecordingFinished(error);
			}
		}
		
	}
}
