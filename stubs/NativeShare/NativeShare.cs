// Stand-in for the NativeShare plugin: collects title/subject/text and logs the share (no share sheet headless).
using UnityEngine;

public class NativeShare
{
    public string Title = "", Subject = "", Text = "";

    public NativeShare SetTitle(string title) { Title = title; return this; }
    public NativeShare SetSubject(string subject) { Subject = subject; return this; }
    public NativeShare SetText(string text) { Text = text; return this; }
    /// <summary>
    /// Only logs here; the plugin opens the system share sheet.
    /// </summary>
    public void Share() => Debug.Log("[NativeShare] " + Title + " | " + Subject + " | " + Text);
}
