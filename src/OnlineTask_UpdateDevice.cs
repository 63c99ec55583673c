/*
 * The online task that sends the device's language and push id.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Sends the device's current data (language, push registration) for the logged-in player.
/// </summary>
public class OnlineTask_UpdateDevice : OnlineTask
{
    // Constructors / Destructors / Info

    public OnlineTask_UpdateDevice()
    {
    }

    public override OnlineTaskPriority Priority
    {
        get { return OnlineTaskPriority.UpdateDevice; }
    }

    public override string Url
    {
        get { return "/device/update"; }
    }

    // Protected Methods

    protected override Hashtable GetPostData()
    {
        Hashtable hashtable = new Hashtable();

        hashtable["dev_id"] = OnlineTask_Login.LoginIdentifier;
        hashtable["language"] = I2.Loc.LocalizationManager.CurrentLanguageCode;

        NotificationManager.AppendDeviceData(hashtable);

        return hashtable;
    }
}
