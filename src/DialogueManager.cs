/*
 * Holds dialogue session state in static fields, so every component reads and writes the same
 * values.
 */
using UnityEngine;
public class DialogueManager
{
    public static bool isPractice;
    public static string dialogueStartID;
    public static DialogueObj dialogueObj;
    public static DialogueContent currentDialogueContent;
    public static bool isRecored;
}
