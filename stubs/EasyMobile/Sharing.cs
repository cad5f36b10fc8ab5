// Stand-in for EasyMobile's Sharing: it prints what it is asked to share.
using UnityEngine;

namespace EasyMobile
{
    public static class Sharing
    {
        public static void ShareScreenshot(string filename, string message, string subject = "")
        {
            Debug.Log("[share] " + filename + ": " + message + (string.IsNullOrEmpty(subject) ? "" : " (" + subject + ")"));
        }
    }
}
