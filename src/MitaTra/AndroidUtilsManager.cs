/*
 * Single-instance component that collects permissions whose requests have started and, a few
 * frames after the latest new one, checks each with AndroidPermission.IsGranted and forwards the
 * outcome to the Granted or Denied callbacks. AndroidPermission.Request feeds it through
 * RequestStarted and Update does the polling.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MitaTra
{    
    public class AndroidUtilsManager : Singleton<AndroidUtilsManager>
    {
        /// <summary>
        /// Number of frames counted down after the last newly added request before results are
        /// checked.
        /// </summary>
        const int PermissionPollFrameWait = 3;

        //-----------------------------------------------------------------------------

        int m_permissionPollFrameDelay;

        List<string> m_requestedPermissions = new List<string>();

        //-----------------------------------------------------------------------------

        public void OnPermissionGranted(string permission)
        {
            if (AndroidPermission.Granted != null)
                AndroidPermission.Granted(permission);
        }

        public void OnPermissionDenied(string permission)
        {
            if (AndroidPermission.Denied != null)
                AndroidPermission.Denied(permission);
        }

        public void RequestStarted(string permission)
        {
            // A duplicate is ignored and does not restart the countdown; each new permission
            // resets it to 3, so requests made close together are reported in one pass.
            if (!m_requestedPermissions.Contains(permission))
            {
                m_requestedPermissions.Add(permission);

                m_permissionPollFrameDelay = PermissionPollFrameWait;
            }
        }

        //-----------------------------------------------------------------------------

        void Update()
        {
            // NOTE
            // Androids ActivityCompat.requestPermissions is asynchronous and performs 
            // an undocumented async check of the granted status after the permission 
            // request activity closes, so we poll the result of these after a few fixed 
            // updates...

            if (m_permissionPollFrameDelay > 0)
            if (--m_permissionPollFrameDelay == 0)
            {
                // The count is fixed before the loop so only these entries are reported and
                // removed; a callback that requests a new permission appends it after them, and
                // RemoveRange leaves it queued for the next countdown.
                int requestCount = m_requestedPermissions.Count;

                for(int i=0; i<requestCount; ++i)
                {
                    if (AndroidPermission.IsGranted(m_requestedPermissions[i]))
                    {
                        OnPermissionGranted(m_requestedPermissions[i]);
                    }
                    else
                    {
                        OnPermissionDenied(m_requestedPermissions[i]);
                    }
                }

                m_requestedPermissions.RemoveRange(0, requestCount);
            }
        }
    }
}
