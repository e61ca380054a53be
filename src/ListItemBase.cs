/*
 * Base for list entries, holding a data index that starts at -1.
 */
using UnityEngine;

public class ListItemBase : MonoBehaviour
{
    protected int mItemDataIndex = -1;
}
