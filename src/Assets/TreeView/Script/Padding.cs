/*
 * Serializable set of four integer margins: left, right, top and bottom.
 */
using Assets.TreeView.Script;
using UnityEngine;

namespace Assets.TreeView.Script
{
    [System.Serializable]
    public class Padding
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;
    }
}
