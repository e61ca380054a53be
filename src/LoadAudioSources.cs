/*
 * Loads audio clips from the book asset bundle by id, and builds ordered lists of clips for runs
 * of consecutive sentence ids. The list methods treat an id as a head plus a zero-padded counter
 * at its end, with two digits in one scheme and four in the other. They add each list index to the
 * start id's counter to name the following clips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NAudio.Wave;
using UnityEngine.Networking;

public class LoadAudioSources : MonoBehaviour
{
    static string audioPath = "Classes/Paragraph/audio/";

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Every clip request in this class goes through here, so an id missing from the bundle shows
    /// up as whatever LoadAsset returns for that list slot.
    /// </summary>
    public static AudioClip LoadAudio(string id)
    {
        return AssetbundleManager.BookBundle.LoadAsset<AudioClip>(id);
    }

    //课文自加载音频
    public static List<AudioClip> loadEssayAudioList(string startAudioID, int min, int count)
    {
        var list = new List<AudioClip>();
        int index = min;
        if(min == 0)
        {
            list.Add(LoadAudio(startAudioID));
            index = 1;
        }
        
        // Head is everything but the two-digit counter. For start "AB05", min 0 and count 3: AB05
        // is added first, then i=1 gives 5+1=6 and "AB06", and i=2 gives "AB07". With min above 0,
        // the list starts at that offset and holds count-min clips.
        var audioHeadId = startAudioID.Remove(startAudioID.Length - 2);

        for (int i = index; i < count; i++)
        {
            var tempId = "";
            // Only values below 10 are padded, so a counter past 99 yields three digits, e.g.
            // "AB100".
            var nuIndex = int.Parse(startAudioID.Substring(startAudioID.Length - 2))+i;
            if (nuIndex < 10)
                tempId = audioHeadId + "0" + nuIndex;
            else
                tempId = audioHeadId + nuIndex;
            list.Add(LoadAudio(tempId));
        }

        return list;
    }

    public static List<AudioClip> loadBBCEssayAudioList(string startAudioID, int min, int count)
    {
        var list = new List<AudioClip>();
        int index = min;
        if (min == 0)
        {
            list.Add(LoadAudio(startAudioID));
            index = 1;
        }

        // Same walk as the two-digit list, but the head drops four counter digits.
        var audioHeadId = startAudioID.Remove(startAudioID.Length - 4);

        for (int i = index; i < count; i++)
        {
            var tempId = "";
            var nuIndex = int.Parse(startAudioID.Substring(startAudioID.Length - 4));
            // The "0000" format keeps the width fixed. For start "X0098", i=3 gives 101 and
            // "X0101".
            tempId = audioHeadId + (nuIndex + i).ToString("0000");

            list.Add(LoadAudio(tempId));
        }
        return list;
    }
}
