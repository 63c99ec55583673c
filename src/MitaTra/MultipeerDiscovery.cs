/*
 * Static facade for discovering nearby peers, with callbacks for found and lost peers and errors.
 * Start always returns false, Stop only logs, and GetPeers returns null, so nothing here fills the
 * discovered list or fires a callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace MitaTra
{
    static public class MultipeerDiscovery
    {
        public delegate void PeerFoundDelegate(string peer, Hashtable info);
        public delegate void SimplePeerDelegate(string peer);

        static public PeerFoundDelegate PeerFound;
        static public SimplePeerDelegate PeerLost;
        static public SimplePeerDelegate Error;

        /// <summary>
        /// Returns the shared list itself, so a change made by one caller is seen by every other
        /// caller.
        /// </summary>
        static public List<string> DiscoveredPeers
        {
            get { return s_discoveredPeers; }
        }

        static List<string> s_discoveredPeers = new List<string>();

        //-----------------------------------------------------------------------------

        [Conditional("LOCAL_DEBUG")]
        static void LocalLog(string format, params object[] args)
        {
        }

        //-----------------------------------------------------------------------------

        static public bool Start()
        {
            // This log call exists only in builds that define LOCAL_DEBUG.
            LocalLog("[MultipeerDiscovery] Start");
            bool result = false;
            return result;
        }

        static public void Stop()
        {
            LocalLog("[MultipeerDiscovery] Stop");
        }

        static public string[] GetPeers()
        {
            LocalLog("[MultipeerDiscovery] GetPeers");
            // Callers receive null rather than an empty array and must check for it before
            // iterating.
            string[] result = null;
            return result;
        }
    }
}
