using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds only the tip panel reference; it has no behaviour of its own.
/// </summary>
public class SimulationPanelCtrl : MonoBehaviour
{
    public ExamPanelTipCtrl tipCtrl;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
