/*
 * Simulates a click on the first listed button whenever this object is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PKRadioBtn : MonoBehaviour
{
    public List<Button> BtnList;
    private void OnEnable()
    {
        BtnList[0].onClick.Invoke();
    }
}
