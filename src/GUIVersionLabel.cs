/*
 * Fills a localized label with the app version, adding the version code in parentheses when it is
 * nonzero, e.g. "1.2 (45)".
 */
using UnityEngine;

public class GUIVersionLabel : MonoBehaviour
{
    public UILabel label;
    public string text = "VERSION";

    void OnEnable()
    {
        string version = AppInfo.Version;
        int versionCode = AppInfo.VersionCode;
        if (versionCode != 0) {
            version = string.Format("{0} ({1})", version, versionCode);
        }
        GUIUtils.SetTerm(label, text, version);
    }
}
