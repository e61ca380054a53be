/*
 * Gives a double press of Escape to quit while Director.IsLogin is false. The first press shows an
 * exit prompt under the Canvas and starts a one-second timer that removes it. A second press while
 * the prompt still exists quits the application.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuitManager : MonoBehaviour
{
    /// <summary>
    /// 退出消息
    /// </summary>
    public GameObject ExitMessage;
    /// <summary>
    /// 当前消息体
    /// </summary>
    private GameObject exitMessage;
    //连续按返回键退出
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Director.IsLogin == false)
                InitExitMessage();

        }
    }
    void InitExitMessage()
    {
        // The prompt reference doubles as the state: non-null means a first press happened less
        // than a second ago, so this press quits.
        if (exitMessage == null)
        {
            exitMessage = Instantiate(Resources.Load<GameObject>(Constants.pathPrefabRes + "ExitMessage"), GameObject.Find("Canvas").transform);
            // Moving the prompt to the last sibling draws it above every other Canvas child.
            exitMessage.transform.SetAsLastSibling();
            StartCoroutine(ResetQuitMessage());
        }
        else
        {
            Application.Quit();
        }
    }
    IEnumerator ResetQuitMessage()
    {
        yield return new WaitForSeconds(1.0f);
        if (exitMessage != null)
        {
            Destroy(exitMessage);
            exitMessage = null;
        }
    }
}
