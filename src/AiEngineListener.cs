/*
 * Receives evaluation callbacks from the engine and logs the token ID and result fields for each
 * one. Only final evaluation results and errors forward `result.Text` to the static
 * `Aiengine1._CallBack`; the other callbacks only log.
 */
using ChivoxAIEngine;
using UnityEngine;

public class AiEngineListener : IEvalResultListener
{
    static void PrintResult(string tokenID, EvalResult result)
    {
        try
        {
            Debug.Log("On Result");
            Debug.Log("tokenID: " + tokenID);
            Debug.Log("tokenID: " + result.TokenID);
            Debug.Log("result: " + result.Text);
            Debug.Log("path: " + result.RecFilePath);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("PrintResult caught an exception");
            Debug.LogWarning(e.Message);
            Debug.LogWarning(e.StackTrace);
        }
    }

    public void OnBinResult(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }

    public void OnError(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
        // Error text goes to the same callback as scores, so a subscriber has to tell them apart
        // from the text itself. If no subscriber is set, the null-conditional skips the call.
        Aiengine1._CallBack?.Invoke(result.Text);
    }

    public void OnEvalResult(string tokenID, EvalResult result)
    {
        Debug.Log("驰声回调;Time："+System.DateTime.Now);
        PrintResult(tokenID, result);
        Aiengine1._CallBack?.Invoke(result.Text);
    }

    public void OnOther(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
    }

    public void OnSoundIntensity(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
        //检测录音音强
    }

    public void OnVad(string tokenID, EvalResult result)
    {
        PrintResult(tokenID, result);
        //检测录音vad端点
    }
}
