// Stand-in for the NativeShare plugin (global NativeShare): records each share and logs it; no share sheet.
using System.Collections.Generic;

public class NativeShare
{
    /// <summary>Every share made, in order (the NativeShare object as it was when Share() was called).</summary>
    public static readonly List<NativeShare> Shared = new List<NativeShare>();

    public string Title { get; private set; }
    public string Subject { get; private set; }
    public string Text { get; private set; }
    /// <summary>Attached file paths; MimeTypes holds the mime given for each (null when none).</summary>
    public List<string> Files { get; private set; } = new List<string>();
    public List<string> MimeTypes { get; private set; } = new List<string>();

    public NativeShare() { }

    public NativeShare SetTitle(string title) { Title = title; return this; }
    public NativeShare SetSubject(string subject) { Subject = subject; return this; }
    public NativeShare SetText(string text) { Text = text; return this; }

    public NativeShare AddFile(string filePath, string mime = null)
    {
        Files.Add(filePath);
        MimeTypes.Add(mime);
        return this;
    }

    public void Share()
    {
        var copy = (NativeShare)MemberwiseClone();
        copy.Files = new List<string>(Files);
        copy.MimeTypes = new List<string>(MimeTypes);
        lock (Shared) Shared.Add(copy);
        UnityEngine.Debug.Log("[NativeShare] share title=" + Title + " subject=" + Subject
            + " files=[" + string.Join(", ", Files) + "] text=" + Text);
    }
}
