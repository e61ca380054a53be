/*
 * Serialized choice-question list; Choise returns the question with a given id, null if none, and
 * throws on duplicate ids.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
[System.Serializable]
public class Exercise_ChoiseProblemData
{
    public List<Exercise_ChoiseProblemObj> choiselist;
    public Exercise_ChoiseProblemObj Choise(string pID)
    {
        return choiselist.Where(obj => obj.id == pID).SingleOrDefault();
    }

}
