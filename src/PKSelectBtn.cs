/*
 * Drives one entry of the selection list. Hovering tints its label yellow and leaving turns it
 * white, unless the toggle is on. SetData shows the name and links toggle changes to the selection
 * callback. Components are looked up on first use because any of the three methods may run first.
 * The label is expected at child index 1.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PKSelectBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    string name_str;
    Text name_obj;
    Toggle _Toggle;
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (name_obj == null)
        {
            name_obj = transform.GetChild(1).GetComponent<Text>();
        }
        if (_Toggle == null)
        {
            _Toggle = GetComponent<Toggle>();
        }
        if (!_Toggle.isOn)
        {
            name_obj.color = Color.yellow;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (name_obj == null)
        {
            name_obj = transform.GetChild(1).GetComponent<Text>();
        }
        if (_Toggle == null)
        {
            _Toggle = GetComponent<Toggle>();
        }
        if (!_Toggle.isOn)
        {
            name_obj.color = Color.white;
        }
    }

    public void SetData(string name,string gameID ,Action<string, string> action = null)
    {
        if (_Toggle == null)
        {
            _Toggle = GetComponent<Toggle>();
        }

        if (name_obj == null)
        {
            name_obj = transform.GetChild(1).GetComponent<Text>();
        }

        // A null name becomes empty, so both the label and the callback get "".
        if (name == null)
        {
            name = "";
        }
        name_str = name;

        name_obj.text = name;

        // Switching on makes the label yellow and reports the stored name and id. Switching off
        // makes it white.
        _Toggle.onValueChanged.AddListener((_ison) =>
        {
            if (_ison)
            {
                name_obj.color = Color.yellow;
                action?.Invoke(name_str, gameID);
            }
            else
            {

                name_obj.color = Color.white;
            }


        });
    }
}
