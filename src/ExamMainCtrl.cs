using UnityEngine;

public class ExamMainCtrl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // These flags are set when the exam scene starts; the other screens read them to choose
        // their layout.
        Director.inGame = true;
        Director.inExam = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnBackButtonClicked()
    {
        Director.QuitGame();
    }
}
