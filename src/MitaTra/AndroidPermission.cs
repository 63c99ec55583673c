/*
 * Static bridge to an Android Java helper for checking and requesting permissions. Request gives
 * each distinct permission a stable request code and tells the AndroidUtilsManager instance, which
 * later checks the result and fires Granted or Denied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MitaTra
{
    static public class AndroidPermission
    {        
        //-----------------------------------------------------------------------------

        static public System.Action<string>     Granted;
        static public System.Action<string>     Denied;

        static public string GET_ACCOUNTS = "android.permission.GET_ACCOUNTS";

        //-----------------------------------------------------------------------------

        static List<string> s_requests = new List<string>();

        static public bool IsGranted(string permission)
        {
            using (AndroidJavaClass permissionUtils = new AndroidJavaClass("com.mitatrastudios.shared.PermissionUtils"))
            {
                return permissionUtils.CallStatic<bool>("isGranted", permission);
            }
        }

        static public void Request(string permission)
        {   
            using (AndroidJavaClass permissionUtils = new AndroidJavaClass("com.mitatrastudios.shared.PermissionUtils"))
            {
                // The request code is the permission's index in s_requests, so asking again for
                // the same permission reuses its code; the first new permission gets 0, the next
                // 1.
                int requestCode = s_requests.IndexOf(permission);

                if (requestCode == -1)
                {
                    s_requests.Add(permission);

                    requestCode = s_requests.Count - 1;
                }

                permissionUtils.CallStatic("request", permission, requestCode);
            }

            // With no live manager nothing polls this request, so neither Granted nor Denied fires
            // for it.
            if (AndroidUtilsManager.Instance)
            {
                AndroidUtilsManager.Instance.RequestStarted(permission);
            }
        }
    }
}
