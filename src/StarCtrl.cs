/*
 * Turns a score into zero to three visible stars, using the Constants thresholds and checking the
 * highest first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StarCtrl : MonoBehaviour
{
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetStars(int pScore)
    {
        // Each branch sets all three stars, so earlier states never linger.
        if (pScore >= Constants.starScoreThree)
        {
            star3.SetActive(true);
            star2.SetActive(true);
            star1.SetActive(true);
        }
        else if (pScore >= Constants.starScoreTwo)
        {
            star3.SetActive(false);
            star2.SetActive(true);
            star1.SetActive(true);
        }
        else if (pScore >= Constants.starScoreOne)
        {
            star3.SetActive(false);
            star2.SetActive(false);
            star1.SetActive(true);
        }
        else
        {
            star3.SetActive(false);
            star2.SetActive(false);
            star1.SetActive(false);
        }
    }
}
