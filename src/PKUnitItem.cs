/*
 * One unit button in the units panel. Clicking flips isSelect and shows or hides selectObj to
 * match, while Select lets the panel set the state directly and GetUnitStruct hands back the unit
 * data given to Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class PKUnitItem : MonoBehaviour
{
    public GameObject selectObj;
    public Text text1;
    public Text text2;
    private bool isSelect;
    private string unitID;
    private BookWordData.UnitWordStruct unitStruct;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void Init(string unitname,BookWordData.UnitWordStruct unit)
    {
        this.gameObject.SetActive(true);
        text1.text = "unit " + unitname;
        text2.text = "unit " + unitname;
        // Init always starts unselected; UnitsPanelCtrl restores the saved state by calling Select
        // right after.
        isSelect = false;
        selectObj.SetActive(isSelect);
        unitStruct = unit;
        this.GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        unitID = unitname;
    }
    public string GetUnitID()
    {
        return unitID;
    }
    private void OnButtonClicked()
    {
        isSelect = !isSelect;
        selectObj.SetActive(isSelect);
    }
    public BookWordData.UnitWordStruct GetUnitStruct()
    {
        return unitStruct;
    }
    public void Select(bool b)
    {
        isSelect = b;
        selectObj.SetActive(isSelect);
    }
    //返回是否被选中
    public bool IsSelect()
    {
        return isSelect;
    }
}
