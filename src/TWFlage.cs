/*
 * Shows a score badge and team flag over one map area. Init reads the area id from the
 * GameObject's name, looks up the matching area and hides the marker. DataUpdate then pulls the
 * area's score and team, picks the blue or red sprite and shows the marker, or hides it while the
 * area is netural.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TWFlage : MonoBehaviour
{
    private int ID;
    private int Score;
    private TeamType type;
    public Sprite _Image_blue;
    public Sprite _Image_red;
    private TWArea _area;
    private TextMeshProUGUI ScoreBar;
    private Image _image;
    private Transform Glods;

    public void Init()
    {
        // Expects child 0 to hold the flag Image with the score text as its first child, and child
        // 1 to hold at least three badge objects.
        Glods = transform.GetChild(1);
        _Image_blue = Resources.Load<Sprite>("FlagB");
        _Image_red = Resources.Load<Sprite>("FlagR");
        ScoreBar = transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
        _image = transform.GetChild(0).GetComponent<Image>();
        // The GameObject's name must be a plain integer such as "12", or int.Parse throws.
        ID = int.Parse(name);
        _area = TWTool.Get.GetArea(ID);
        Score = 0;
        GlodShow();
        Close();
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }
    private void Close()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Badges are cumulative: 60 lights one, 80 lights two, and 90 or more lights all three. A
    /// score of 85 lights children 0 and 1.
    /// </summary>
    private void GlodShow()
    {
        for (int i = 0; i < 3; i++)
        {
            Glods.GetChild(i).gameObject.SetActive(false);
        }
        if (Score >= 60)
        {
            Glods.GetChild(0).gameObject.SetActive(true);
            if(Score >= 80)
            {
                Glods.GetChild(1).gameObject.SetActive(true);
                if (Score >= 90)
                {
                    Glods.GetChild(2).gameObject.SetActive(true);
                }
            }
        }
    }
    public void DataUpdate()
    {
        Score = _area.GetScore();
        ScoreBar.text = Score.ToString();
        GlodShow();
        type = _area.type;
        switch (type)
        {
            case TeamType.red:
                _image.sprite = _Image_red;
                Show();
                break;
            case TeamType.blue:
                _image.sprite = _Image_blue;
                Show();
                break;
            case TeamType.netural:
                Close();
                break;
        }
    }
}
