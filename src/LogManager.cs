/*
 * Writes tagged debug log lines. Web requests are logged as URL, decoded form body and result
 * code, joined by "--".
 */
using UnityEngine;
using System;



public class LogManager
{
    public static void WebLog(string url, WWWForm form, string code)
    {
        string param = "";

        if (form != null)
        {
            byte[] data = form.data;
            param = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            // Masks the password and safekey values so they never appear in the log text.
            param = System.Text.RegularExpressions.Regex.Replace(param, "(password|safekey)=[^&]*", "$1=***");

        }
        Log(url + "--" + param + "--" + code);
    }

    public static void Log(string pStr)
    {
        Debug.Log("[MSG]:" + pStr);
    }
}
