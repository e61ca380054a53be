using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shelf entry holding only the cover, shade, name, update mark and version for a textbook.
/// </summary>
public class BookShelfItem : MonoBehaviour
{
    public Image bookImage;

    public Image shadeImage;
    /// <summary>
    /// 名字
    /// </summary>
    public TextMeshProUGUI nameText;
    /// <summary>
    /// 是否有更新
    /// </summary>
    public GameObject newUpdateImage;
    /// <summary>
    /// 版本
    /// </summary>
    public string version;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
