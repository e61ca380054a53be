// Stand-ins for StandaloneFileBrowser (SFB), NativeGallery and NativeCamera, third-party Unity plugins that no registry
// serves: written from their callers in src/. There is no file picker, gallery or camera here: the desktop file picker
// answers the file of the setting STANDIN_DIALOG_PATH (cancelled where unset), the gallery and camera answer as
// cancelled, and an image path is loaded as the plugins load it.
using System;
using System.IO;
using UnityEngine;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;
        public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>No dialog here: the pick is the file the setting STANDIN_DIALOG_PATH names (as the Windows dialogs'), else cancelled.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
            => Environment.GetEnvironmentVariable("STANDIN_DIALOG_PATH") is string path && path.Length > 0 ? new[] { path } : new string[0];
    }
}

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);
    /// <summary>No gallery here: the callback gets null, as for a cancelled pick.</summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        var texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void CameraCallback(string path);
    /// <summary>No camera here: the callback gets null, as for a cancelled photo.</summary>
    public static Permission TakePicture(CameraCallback callback, int maxSize = -1, bool saveAsJPEG = true, int preferredCamera = 0)
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
        => NativeGallery.LoadImageAtPath(imagePath, maxSize, markTextureNonReadable, generateMipmaps, linearColorSpace);
}
