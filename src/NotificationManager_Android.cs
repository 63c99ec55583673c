/*
 * Android notifications: Start hooks the GoogleCloudMessagingManager events and then registers
 * with the project number. A successful registration stores the id and asks OnlineManager to
 * update the device, and DoAppendDeviceData adds that id as gcm_id. Incoming remote notifications
 * go to ProcessExtraData. Local notifications are cancelled through EtceteraAndroid, using ids
 * stored in PlayerPrefs under each key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



	public class NotificationManager_Android : NotificationManager {

		[Tooltip("This is found on the google developers console")]
		public string projectNumber;
		
		string m_registrationId;
	
		
		/// <summary>
		/// The handlers are attached before register is called, so registration results raised
		/// afterwards reach them.
		/// </summary>
		void Start () {
			GoogleCloudMessagingManager.notificationReceivedEvent += OnRemoteNotificationReceived;
			GoogleCloudMessagingManager.registrationSucceededEvent += OnRemoteRegistrationSucceeded;
			GoogleCloudMessagingManager.registrationFailedEvent += OnRemoteRegistrationFailed;
			GoogleCloudMessagingManager.unregistrationSucceededEvent += OnRemoteUnregistrationSucceeded;
			GoogleCloudMessagingManager.unregistrationFailedEvent += OnRemoteUnregistrationFailed;
			GoogleCloudMessaging.register(projectNumber);
		}
		
		protected override void DoScheduleLocalNotification (string key, long secondsFromNow, string title, string subtitle, string icon, Hashtable data)
		{	
		}
		
		protected override void DoClearLocalNotification (string key)
		{

			if(!string.IsNullOrEmpty(key)){
                // Unity's GetInt returns 0 when the key was never stored, so an unknown key
                // cancels id 0.
                int notificationId = PlayerPrefs.GetInt(key);
                EtceteraAndroid.cancelNotification(notificationId);
			}

		}

		protected override void DoClearAllLocalNotifications ()
		{
            EtceteraAndroid.cancelAllNotifications();
		}
		
		protected override void DoAppendDeviceData (Hashtable data)
		{
			// gcm_id is added only after a successful registration; a failure resets the id to
			// empty.
			if(!string.IsNullOrEmpty(m_registrationId)){
				data["gcm_id"] = m_registrationId;
			}
		}
		
		void OnRemoteNotificationReceived(System.Collections.Generic.Dictionary<string, object> data)
		{
            // The dictionary is copied into a Hashtable to match ProcessExtraData.
            ProcessExtraData(new Hashtable(data));
		}
		
		void OnRemoteRegistrationSucceeded( string registrationId )
		{
			// The id is stored before UpdateDevice, so device data appended from here on carries
			// it.
			m_registrationId = registrationId;
			OnlineManager.Instance.UpdateDevice();
		}
		
		void OnRemoteRegistrationFailed( string error )
		{
			m_registrationId = string.Empty;
		}

		void OnRemoteUnregistrationSucceeded()
		{

		}
		
		void OnRemoteUnregistrationFailed( string error )
		{

		}

		protected override void DoCheckForNotifications ()
		{
		}

		protected override void Awake ()
		{
			base.Awake();
		}
    }
