/*
 * Slides hintObj between two local Y positions and swaps the button sprite according to the static
 * CoreEngine.isClose. A click flips that flag and animates over 0.5 s, and enabling the panel
 * reapplies the current state almost at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HintPanel : MonoBehaviour
{
    public Text timeText;
    public Image image;
    public Sprite sprite;
    public Sprite onSprite;
    public Transform hintObj;

    public void onButtonClicked()
    {
        CoreEngine.isClose = !CoreEngine.isClose;
        Init(0.5f);
    }

    private void OnEnable()
    {
        Init(0.02f);
    }

    public void Init(float pTime)
    {
        if (CoreEngine.isClose)
        {
            image.sprite = sprite;
            // Closed moves to 540 and open moves to 612. Both tweens move only Y.
            hintObj.DOLocalMoveY(540f, pTime);
        }
        else
        {
            image.sprite = onSprite;
            hintObj.DOLocalMoveY(612f, pTime);
        }
    }

}
