/*
 * Shows video controls on hover and toggles an enlarged video mode. Entering the pointer shows
 * VideoBar and starts a timer in Update that hides it after 10 seconds, while leaving hides it at
 * once. BlowUp alternates between 1.8x scale with a narrower EssayBar, Bg and Btnoff shown, and
 * normal size; enabling or disabling resets to normal size.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class WitRVideoBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject VideoBar;
    private bool isright = false;
    private float s = 0f;
    public RectTransform EssayBar;
    public GameObject Bg;
    public GameObject Btnoff;
    public void OnPointerEnter(PointerEventData eventData)
    {
        VideoBar.SetActive(true);
        isright = true;
        s = 0;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        VideoBar.SetActive(false);
        isright = false;
    }

    private bool isBig = true;

    private void OnEnable()
    {
        VideoInit();
    }

    public void VideoInit()
    {
        // Clearing isBig makes BlowUp take the normal-size branch and leave isBig true, so the
        // next BlowUp enlarges.
        isBig = false;
        BlowUp();        
    }

    public void BlowUp()
    {
        if(isBig)
        {
            transform.localScale = new Vector3(1.8f,1.8f,1f);
            EssayBar.offsetMax = new Vector2(-1100f, EssayBar.offsetMax.y);
            Bg.SetActive(true);
            Btnoff.SetActive(true);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
            EssayBar.offsetMax = new Vector2(-650f, EssayBar.offsetMax.y);
            Bg.SetActive(false);
            Btnoff.SetActive(false);
        }
        isBig = !isBig;
    }

    private void Update()
    {
        if(isright)
        {
            s += Time.deltaTime;
            if(s>10f)
            {
                VideoBar.SetActive(false);
                isright = false;
            }
        }
    }

    private void OnDisable()
    {
        VideoInit();
    }
}
