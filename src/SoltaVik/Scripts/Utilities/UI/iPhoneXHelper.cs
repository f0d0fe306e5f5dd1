/*
 * Reports whether the device model exactly matches an entry in a pipe-separated list, and caches
 * the answer after the first check.
 */
using UnityEngine;

public static class iPhoneXHelper
{
    static private bool isNotchPhoneSet = false;
    static private bool isNotchPhone = false;

    static string notchPhones = "iPhone10,3|iPhone10,6|iPhone11,8|iPhone11,2|iPhone11,4|iPhone11,6|iPhone12,1|iPhone12,3|iPhone12,5|iPhone13,1|iPhone13,3|iPhone13,4";

    static public void DetermineIfNotchDevice()
    {
        string model = SystemInfo.deviceModel;
        var list = notchPhones.Split('|');
        foreach(var phone in list)
        {
            // The match is exact and case-sensitive, so a model string carrying extra text does
            // not match.
            if (phone == model)
            {
                isNotchPhone = true;
                break;
            }
        }
        // Set even when nothing matched, so the list is scanned at most once.
        isNotchPhoneSet = true;
    }

    static public bool iPhoneXModeEnabled(float aspect)
    {
        if (!isNotchPhoneSet)
            DetermineIfNotchDevice();

        return isNotchPhone;
    }

    static public bool iPhoneXModeEnabled()
    {
        // Uses the main camera's aspect, or the screen's width divided by its height when there is
        // no main camera.
        if (Camera.main != null)
            return iPhoneXModeEnabled(Camera.main.aspect);

        return iPhoneXModeEnabled(((float)Screen.width / (float)Screen.height));
    }
}
