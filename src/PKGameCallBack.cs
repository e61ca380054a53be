/*
 * Moves a result string passed to EngineCallBack onto Unity's Update loop: EngineCallBack stores
 * the string and raises isCallBack, and the next Update parses it as JSON. If the JSON has errId
 * it logs the error; otherwise it stores result.overall in Overall. In both cases it then calls
 * CallBack on the PKGameManager_Base taken from the same GameObject in Start.
 */
using UnityEngine;
using LitJson;

public class PKGameCallBack : MonoBehaviour
{
    private static PKGameCallBack instance;
    /// <summary>
    /// Finds the scene instance on first access; Start assigns it as well.
    /// </summary>
    public static PKGameCallBack Get
    {
        get { 
            if(instance == null)
            {
                try
                {
                    instance = FindObjectOfType<PKGameCallBack>();
                }
                catch (System.Exception ex)
                {
                    Debug.Log(ex);
                } 
            }    
            return instance;
        }
    }
    
    public PKGameManager_Base _Base;
    public string Result;
    public bool isCallBack;
    public int Overall { get; set; }

    private void Start()
    {
        instance = FindObjectOfType<PKGameCallBack>();
        _Base = GetComponent<PKGameManager_Base>();
    }

    private void Update()
    {   
        if(isCallBack)
        {
            Debug.Log("回调");
            // The flag is cleared before parsing, so a parse that throws is not retried on every
            // following frame.
            isCallBack = false;
            JsonData json = LitJson.JsonMapper.ToObject(Result);
            if(((System.Collections.IDictionary)json).Contains("errId"))
            {
                Debug.LogError("评测异常："+ json["errId"].ToString());
                Debug.Log("【返回结果】" + Result);
            }
            else
            {
                Overall = int.Parse(json["result"]["overall"].ToString());
            }
            _Base.CallBack();
        }
    }

    public void EngineCallBack(string result)
    {
        Result = result;
        isCallBack = true;
    }

    public void GetWarrantId()
    {
        Chivox.warrantId = "";
        StartCoroutine(WebTools.GetWarrantId());
    }
}
