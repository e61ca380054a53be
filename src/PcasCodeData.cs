/*
 * Serializable recursive tree: each node pairs an integer code and a name with child nodes of the
 * same type.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PcasCodeData
{
    public int code;
    public string name;
    public List<PcasCodeData> children;
}
