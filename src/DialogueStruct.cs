/*
 * Dialogues with their speakers and lines; Dialogue finds one by id, returning null when it is
 * absent and throwing when two dialogues share the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class DialogueData
{
    public List<DialogueObj> dialoguelist;

    public DialogueObj Dialogue(string pID)
    {
        var k = dialoguelist.Where(obj => obj.id == pID).SingleOrDefault();
        return k;
    }
}

[Serializable]
public class DialogueObj
{
    public string id;
    public List<string> speakers;
    public List<Lines> lines;
}

[Serializable]
public class Lines
{
    public int s;
    public string line;
    public string chinese;
}
