/*
 * Turns a score into zero to five visible stars in 20-point bands.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpeakingScore_StarsCtrl : MonoBehaviour
{
    public List<GameObject> starObjs = new List<GameObject>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetStar(float score)
    {
        // Each band includes its upper bound, e.g. 40 gives 2 stars and 45 gives 3; a score above
        // 100 matches no branch and leaves the stars as they were.
        if (score <= 0)
        {
            ShowScore(0);
        }
        else if (score <= 20)
        {
            ShowScore(1);
        }
        else if (score <= 40)
        {
            ShowScore(2);
        }
        else if (score <= 60)
        {
            ShowScore(3);
        }
        else if (score <= 80)
        {
            ShowScore(4);
        }
        else if (score <= 100)
        {
            ShowScore(5);
        }
    }

    private void ShowScore(int count)
    {
        foreach (var item in starObjs)
        {
            item.SetActive(false);
        }

        // Needs at least count entries in starObjs; every star is hidden first so a lower score
        // clears the extras.
        for (int i = 0; i < count; i++)
        {
            starObjs[i].SetActive(true);
        }
    }
}
