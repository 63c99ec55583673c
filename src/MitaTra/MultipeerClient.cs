/*
 * Static client for connecting to a nearby peer, with callbacks for connection events and received
 * data. Here Connect always returns false, GetState always reports not connected, SendData does
 * nothing, and Disconnect only clears the client data queue held by MultipeerManager; this class
 * never invokes any of its callbacks.
 */
using System.Diagnostics;
using UnityEngine;

namespace MitaTra
{
    public class MultipeerClient
    {
        public delegate void SimplePeerDelegate(string peer);

        static public SimplePeerDelegate        Error;
        static public SimplePeerDelegate        Connecting;
        static public SimplePeerDelegate        Connected;
        static public SimplePeerDelegate        Disconnected;
        static public SimplePeerDelegate        SendDataError;

        /// <summary>
        /// Uses MultipeerManager's delegate type, so handlers share one signature with it.
        /// </summary>
        static public MultipeerManager.DataReceivedDelegate DataReceived;
        
        //-----------------------------------------------------------------------------

        [Conditional("LOCAL_DEBUG")]
        static void LocalLog(string format, params object[] args)
        {
        }

        //-----------------------------------------------------------------------------

        static public bool Connect(string peer)
        {
            // Calls to LocalLog, including evaluation of their arguments, are removed unless the
            // LOCAL_DEBUG symbol is defined, and its body is empty in any case.
            LocalLog("[MultipeerClient] Connect {0}", peer);
            bool result = false;
            return result;
        }

        static public void Disconnect()
        {
            LocalLog("[MultipeerClient] Disconnect");
            // Clearing here leaves no queued client data behind after a disconnect.
            MultipeerManager.ClearClientDataQueue();
        }

        static public string GetState()
        {
            LocalLog("[MultipeerClient] GetState");
            string result = "Not connected";
            return result;
        }

        static public void SendData(byte[] data)
        {
        }
    }
}
