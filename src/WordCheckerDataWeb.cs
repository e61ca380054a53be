/*
 * Serializable web reply: code and info strings plus data, which holds a list of WordCheckerData
 * under detail.
 */
using System.Collections.Generic;

[System.Serializable]
public class WordCheckerDataWeb
{
    public string code;
    public string info;
    public WordCheckerDataWebObj data;

    [System.Serializable]
    public class WordCheckerDataWebObj
    {
        public List<WordCheckerData> detail;
    }
}
