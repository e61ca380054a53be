/*
 * A clickable label for one chat channel: SetChannel stores the name and writes it to the first
 * child Text, and a click asks the scene's ChatGui to show that channel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
///   A little UI Component to select a channel by tapping it and showing its name on a text label (Text Mesh).
/// </summary>
public class ChannelSelector : MonoBehaviour, IPointerClickHandler
{
    public string Channel;


    public void SetChannel(string channel)
    {
        Channel = channel;
        this.GetComponentInChildren<Text>().text = Channel;
    }

    #region IPointerClickHandler Members
    public void OnPointerClick(PointerEventData eventData)
    {
        FindObjectOfType<ChatGui>().ShowChannel(Channel);
    }

    #endregion
}
