using UnityEngine;

/// <summary>
/// Not marked Serializable, so Unity's serializer will not store it as a field of another object.
/// </summary>
public class ItemData
{
    public string id;//单元id
    public float score;//分数
    public int times;//次数
}
