/*
 * Shows an avatar and a nickname on a prefab whose first child holds a RawImage and whose second
 * child holds a TextMeshProUGUI. The SetHead overloads find these lazily, put defaults in place of
 * null input, and record what was shown in Icon_image and Name_str.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeadRoot : MonoBehaviour
{
    public string Name_str = default;
    TextMeshProUGUI Name_obj = default;
    RawImage Icon_obj = default;


    public Texture2D Icon_image = default;

    /// <summary>
    /// Shared by every HeadRoot and loaded from Resources on the first read of Icon_Default, so the
    /// default texture is loaded at most once while it stays non-null.
    /// </summary>
    static Texture2D _Icon_Default = default;
    public static Texture2D Icon_Default
    {
        get
        {
            if (_Icon_Default == null)
            {
                _Icon_Default = Resources.Load<Texture2D>("Head_Default");
            }
            return _Icon_Default;
        }
    }

    /// <summary>
    /// 头像设置
    /// </summary>
    /// <param name="icon"></param>
    public void SetHead(Texture2D icon)
    {
        if (Icon_obj == null)
        {
            // Searches child 0 and all its descendants, including inactive ones, so the RawImage
            // can sit deeper than the direct child.
            Icon_obj = transform.GetChild(0).GetComponentInChildren<RawImage>(true);
        }
        if (icon == null)
        {
            icon = Icon_Default;
        }
        Icon_image = icon;
        Icon_obj.texture = icon;
    }

    /// <summary>
    /// 昵称设置
    /// </summary>
    /// <param name="name"></param>
    public void SetHead(string name)
    {
        if (Name_obj == null)
        {
            Name_obj = transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        }
        // Only null gets the default nickname; an empty string is shown as it is.
        if (name == null)
        {
            name = "无名氏";
        }
        Name_str = name;
        Name_obj.text = name;
    }

    /// <summary>
    /// 全部设置
    /// </summary>
    /// <param name="icon"></param>
    /// <param name="name"></param>
    public void SetHead(Texture2D icon, string name)
    {
        SetHead(icon);
        SetHead(name);
    }
    public void SetHead(string icon,string name)
    {
        // WebTools.GetHeadTexture turns the string into a texture; a null result still falls back
        // to Icon_Default through the texture overload.
        SetHead(WebTools.GetHeadTexture(icon));
        SetHead(name);
    }
    public void SetSelfHead() 
    {
        SetHead(WebTools.UserPortrait, Data.loginData.data.username);
    }
}
