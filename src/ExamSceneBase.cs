using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Holds the title, description and part text fields for an exam scene.
/// </summary>
public class ExamSceneBase : MonoBehaviour
{
    public Text titleTypeText;
    public Text describeText;
    public Text partText;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


}
