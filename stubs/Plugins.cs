// Stand-ins for two plug-ins: not their code, written from what src/ calls. OVRInput reports the headset's
// buttons that the host presses; NativeShare prints what the phone's share sheet would get.
using System;
using System.Collections.Generic;
using System.IO;

public static class OVRInput
{
    public enum Button { One }

    public enum Controller { Active }

    /// <summary>The buttons pressed in this frame; the host sets and clears them.</summary>
    public static readonly HashSet<Button> down = new HashSet<Button>();

    public static bool GetDown(Button button, Controller controller) => down.Contains(button);
}

public static class NativeShare
{
    public static void Share(string body, string filePath = null, string url = null, string subject = null, string mimeType = "text/plain")
    {
        Console.WriteLine("Share: " + body);
        if (!string.IsNullOrEmpty(filePath))
            Console.WriteLine("Share file: " + filePath + " (" + new FileInfo(filePath).Length + " bytes, " + mimeType + ")");
    }
}
