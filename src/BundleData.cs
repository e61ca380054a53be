/*
 * Static holders for two bundles and a bundle name. Book JSON is read from bookBundle by name,
 * while word sprites and audio go through Tools.
 */
using UnityEngine;

public class BundleData
{
    public static AssetBundle wordbankBundle;
    public static AssetBundle bookBundle;

    public static string bookBundleName;

    public static TextAsset GetBookJson(string pBookname)
    {
        return bookBundle.LoadAsset<TextAsset>(pBookname);
    }

    public static Sprite GetWordSprite(string pWord)
    {
        return Tools.LoadWordSprite(pWord);
    }

    public static AudioClip GetWordAudio(string pWord)
    {
        return Tools.LoadWordAudio(pWord);
    }
}
