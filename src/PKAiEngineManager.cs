/*
 * Forwards recording requests to SingsoundEngine and receives its result strings, which go to
 * CoreEngine when one exists and are otherwise parsed here into the Overall score. Start registers
 * the handler, so SingsoundEngine.Get must exist by then; DOCallBack runs after every result.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PKAiEngineManager : MonoBehaviour
{
    private static PKAiEngineManager _instance;
    public static PKAiEngineManager Get { get { return _instance; } }
    private Aiengine1 _aiengine;
    public int Overall { get; private set; }
    public Action DOCallBack;
    private void Awake()
    {
        _instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        SingsoundEngine.Get.CallBack = CallBack;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void StartRecord(string input, AILayer.AiEngine.RecordType recordType, float pRecordTime, Action action = null)
    {
        // Rounds the seconds to an int with Math.Round's default to-even rule, so 2.5 becomes 2
        // and 3.5 becomes 4.
        int RecordTime = (int)Math.Round(Convert.ToDouble((pRecordTime).ToString()), 0);
        SingsoundEngine.Get.StartRecorded(input, recordType, RecordTime, action);
    }
    public void StopRecord()
    {
        SingsoundEngine.Get.Stop();
    }

    public void CallBack(string result)
    {
        if (CoreEngine.Get != null)
        {
            CoreEngine.Get.startEngineCallback(result);
        }
        else
        {
            JsonData getAllData = JsonMapper.ToObject(result);
            // A result with an errId key, or a coreType other than the two listed, leaves Overall
            // at its previous value.
            if (!((IDictionary)getAllData).Contains("errId"))
            {
                switch (getAllData["params"]["request"]["coreType"].ToString())
                {
                    case "en.word.score":
                        Overall = int.Parse(getAllData["result"]["pron"].ToString());
                        break;
                    case "en.sent.score":
                        Overall = int.Parse(getAllData["result"]["overall"].ToString());
                        break;
                }
            }
        }
        DOCallBack?.Invoke();
    }
}
