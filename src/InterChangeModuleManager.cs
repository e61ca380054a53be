/*
 * Static progress for the role-play exercise, shared by the module controllers: the current line
 * index and transform, the count of lines read, and the practised and current speakers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InterChangeModuleManager
{

    private static int _nowLineIndex = 0;
    public static int nowLineIndex {
        get { return _nowLineIndex; }
        set {
            // Every change to the index is logged before it is stored.
            Debug.Log("<color=white>改变对话索引：" + value + "</color>");
            _nowLineIndex = value;
        }
    }
    public static Transform dialogueTF;

    public static int readCount;

    public static List<int> readSpeakers=new List<int>();

    public static List<int> nowSpeakers = new List<int>();


}
