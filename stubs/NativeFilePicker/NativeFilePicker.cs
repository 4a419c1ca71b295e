// Stand-in for the NativeFilePicker plug-in: the OS dialog is not rebuilt. A pick stays open
// until the host's part answers it with a path, or cancels it with null.
using UnityEngine;

public static class NativeFilePicker
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1
    }

    public delegate void FilePickedCallback(string path);

    private static FilePickedCallback _pending;

    public static bool IsFilePickerBusy()
    {
        return _pending != null;
    }

    /// <summary>
    /// Answers as the phone does: the MIME type of the extension.
    /// </summary>
    public static string ConvertExtensionToFileType(string extension)
    {
        switch (extension.ToLowerInvariant())
        {
            case "png":
                return "image/png";
            case "jpg":
            case "jpeg":
                return "image/jpeg";
            default:
                return "application/octet-stream";
        }
    }

    public static Permission PickFile(FilePickedCallback callback, string[] allowedFileTypes)
    {
        _pending = callback;
        Debug.Log("NativeFilePicker: the file picker is open for " + string.Join(", ", allowedFileTypes));
        return Permission.Granted;
    }

    /// <summary>
    /// The host's part (player or test) answers the open pick: a path, or null to cancel.
    /// </summary>
    public static void HostAnswer(string path)
    {
        var callback = _pending;
        _pending = null;
        if (callback != null)
        {
            callback(path);
        }
    }
}
