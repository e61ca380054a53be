/*
 * Runs a registration form with name, age, grade, phone, optional WeChat and a four-level region
 * choice built from a tree of PcasCodeData nodes. InitPcasCodeList must supply the tree before
 * Start, which fills the grade and top region dropdowns. Every dropdown has "空" at option 0, so a
 * listener subtracts 1 from the chosen option to get a data index, and -1 means nothing chosen.
 * Each region listener rebuilds the next dropdown from the node it picked and hides the deeper
 * ones. onYesButtonClicked validates the fields in order, marks them with sprites, then SenPost
 * posts the form, while a static flag blocks repeat submits until the reply arrives.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class SignUpPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// SetHint writes into the TextMeshProUGUI on this object.
    /// </summary>
    public GameObject Bar_Hint;

    public TMP_Dropdown gradeDrop;
    public TMP_Dropdown dropList1;
    public TMP_Dropdown dropList2;
    public TMP_Dropdown dropList3;
    public TMP_Dropdown dropList4;

    public TMP_InputField age;
    public TMP_InputField phone;
    public TMP_InputField weChat;
    public TMP_InputField accountName;

    public Sprite yesSprite;
    public Sprite noSprite;

    public GameObject quitButton;

    //当前省份的数据
    private int provinceIdx = 0;
    //当前市的数据
    private int cityIdx = 0;
    //当前区的数据
    private int countyIdx = 0;
    //当前街道的数据
    private int townsIdx = 0;

    /// <summary>
    /// Like the four region indices, this is set to -1 by InitDropdown and by the parent listeners,
    /// and validation rejects any value below 0.
    /// </summary>
    private int gradeIdx = 0;


    /// <summary>
    /// Node picked at each level; the next listener indexes its children, so a level is only valid
    /// after the one above it was chosen.
    /// </summary>
    private PcasCodeData provinceData;
    private PcasCodeData cityData;
    private PcasCodeData countyData;

    private bool Show_hint = false;
    /// <summary>
    /// Static, so it is shared by every instance of this panel; it is true from submit until
    /// SenPost finishes.
    /// </summary>
    private static bool isclick = false;


    private List<PcasCodeData> pcasCodeList;
    private bool isQuit;
    /// <summary>
    /// Order of these codes sets the grade dropdown order; option 7 gives gradeIdx 6, code "201",
    /// label 七年级, and 201 is what the form sends.
    /// </summary>
    private List<string> gradeList = new List<string>() { "101", "102", "103", "104", "105", "106", "201", "202", "203", "301", "302", "303" };
    private Dictionary<string, string> gradeDic = new Dictionary<string, string>()
    {
        { "101", "一年级"},
        { "102", "二年级"},
        { "103", "三年级"},
        { "104", "四年级"},
        { "105", "五年级"},
        { "106", "六年级"},
        { "201", "七年级"},
        { "202", "八年级"},
        { "203", "九年级"},
        { "301", "高一"},
        { "302", "高二"},
        { "303", "高三"}
    };

    private void Start()
    {
        // isQuit is read only here, so InitPcasCodeList must run before Start for the quit button
        // to reflect it.
        quitButton.gameObject.SetActive(isQuit);
        InitDropdown();
    }

    //地区选择监听
    public void drop1ListenValueChanged(int index)
    {
            if (!dropList2.gameObject.activeSelf)
            {
                dropList2.gameObject.SetActive(true);
            }
            //其他两个都不显示
            if (dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(false);
            }

            if (dropList4.gameObject.activeSelf)
            {
                dropList4.gameObject.SetActive(false);
            }




            // The listener is removed before refilling and added back only after value is reset to
            // 0, so this programmatic reset does not fire drop2 with old data and listeners don't
            // pile up.
            dropList2.options.Clear();
            dropList2.onValueChanged.RemoveAllListeners();

            // Option 3 selects pcasCodeList[2]; option 0 ("空") gives -1 and hides all deeper
            // lists.
            provinceIdx = index - 1;
        if (provinceIdx >= 0)
        {

            provinceData = pcasCodeList[provinceIdx];
                      
            TMP_Dropdown.OptionData pOption = new TMP_Dropdown.OptionData();
            pOption.text = "空";
            dropList2.options.Add(pOption);
            for (int i = 0; i < provinceData.children.Count; i++)
            {
                pOption = new TMP_Dropdown.OptionData();
                pOption.text = provinceData.children[i].name;
                dropList2.options.Add(pOption);
            }

            dropList2.captionText.text = "市/区";
            dropList2.value = 0;

            // Forces the city to be chosen again after any province change, so an old city cannot
            // pass validation.
            cityIdx = -1;

            //城市数据改变监听
            dropList2.onValueChanged.AddListener(drop2ListenValueChanged);
        }
        else {
            if (dropList2.gameObject.activeSelf)
            {
                dropList2.gameObject.SetActive(false);
            }
            //其他两个都不显示
            if (dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(false);
            }

            if (dropList4.gameObject.activeSelf)
            {
                dropList4.gameObject.SetActive(false);
            }
        }
    }





    //市的城市监听
    public void drop2ListenValueChanged(int index)
    {
            if (!dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(true);
            }


            if (dropList4.gameObject.activeSelf)
            {
                dropList4.gameObject.SetActive(false);
            }




            dropList3.options.Clear();
            dropList3.onValueChanged.RemoveAllListeners();

            // Same offset as the province list: option 0 hides the county and town lists.
            cityIdx = index - 1;
        if (cityIdx >= 0)
        {

            // Relies on provinceData set by drop1ListenValueChanged.
            cityData = provinceData.children[cityIdx];
            
            TMP_Dropdown.OptionData pOption = new TMP_Dropdown.OptionData();
            pOption.text = "空";
            dropList3.options.Add(pOption);
            for (int i = 0; i < cityData.children.Count; i++)
            {
                pOption = new TMP_Dropdown.OptionData();
                pOption.text = cityData.children[i].name;
                dropList3.options.Add(pOption);
            }

            dropList3.captionText.text = "区/县";
            dropList3.value = 0;



            countyIdx = -1;
            //区/县数据改变监听
            dropList3.onValueChanged.AddListener(drop3ListenValueChanged);
        }
        else {
            if (dropList3.gameObject.activeSelf)
            {
                dropList3.gameObject.SetActive(false);
            }

            if (dropList4.gameObject.activeSelf)
            {
                dropList4.gameObject.SetActive(false);
            }
        }
    }

    //区/县监听
    public void drop3ListenValueChanged(int index)
    {
       

            dropList4.options.Clear();
            dropList4.onValueChanged.RemoveAllListeners();

            countyIdx = index - 1;
        // Unlike the levels above, the town list is shown only after a real county is chosen.
        if (countyIdx >= 0)
        {
            if (!dropList4.gameObject.activeSelf)
            {
                dropList4.gameObject.SetActive(true);
            }
            // Relies on cityData set by drop2ListenValueChanged.
            countyData = cityData.children[countyIdx];
            
            TMP_Dropdown.OptionData pOption = new TMP_Dropdown.OptionData();
            pOption.text = "空";
            dropList4.options.Add(pOption);
            for (int i = 0; i < countyData.children.Count; i++)
            {
                pOption = new TMP_Dropdown.OptionData();
                pOption.text = countyData.children[i].name;
                dropList4.options.Add(pOption);
            }

            dropList4.captionText.text = "镇/街道";
            dropList4.value = 0;

            townsIdx = -1;
            //镇/街道
            dropList4.onValueChanged.AddListener(drop4ListenValueChanged);
        }
        else {
            if (dropList4.gameObject.activeSelf)
            {
                dropList4.gameObject.SetActive(false);
            }
        }
    }
    public void drop4ListenValueChanged(int index)
    {
            // Leaf level: the code of countyData.children[townsIdx] is what the form sends as
            // addr.
            townsIdx = index - 1;
        if (townsIdx >= 0)
        {
            Debug.Log(countyData.children[townsIdx].name);
        }
    }
    public void GradeDropListenValueChanged(int index) {
            // Option 0 gives -1 and fails validation.
            gradeIdx = index - 1;
        if (gradeIdx >= 0) {
            Debug.Log("选择年级：" + gradeDic[gradeList[gradeIdx]]);
        }
    }




    #region 实现方法

    /// <summary>
    /// 初始化下拉菜单
    /// </summary>
    private void InitDropdown()
    {
        //年级初始化
        gradeDrop.options.Clear();
        // Grade options follow gradeList order after the "空" entry, so option i maps to
        // gradeList[i - 1].
        TMP_Dropdown.OptionData gOption = new TMP_Dropdown.OptionData();
        gOption.text = "空";
        gradeDrop.options.Add(gOption);
        for (int i = 0; i < gradeList.Count; i++)
        {
            gOption = new TMP_Dropdown.OptionData();
            gOption.text = gradeDic[ gradeList[i] ];
            gradeDrop.options.Add(gOption);
        }

        gradeDrop.captionText.text = "年级";
        gradeIdx = -1;

        //年级数据改变监听
        gradeDrop.onValueChanged.AddListener(GradeDropListenValueChanged);

        // Lower region lists stay hidden until a province is picked.
        dropList2.gameObject.SetActive(false);
        dropList3.gameObject.SetActive(false);
        dropList4.gameObject.SetActive(false);

        dropList1.options.Clear();
        TMP_Dropdown.OptionData pOption = new TMP_Dropdown.OptionData();
        pOption.text = "空";
        dropList1.options.Add(pOption);
        // Options follow pcasCodeList order, which keeps option index minus 1 equal to the list
        // index; a null list throws here.
        for (int i = 0; i < pcasCodeList.Count; i++)
        {
            pOption = new TMP_Dropdown.OptionData();
            pOption.text = pcasCodeList[i].name;
            dropList1.options.Add(pOption);
        }

        dropList1.captionText.text = "省/市";
        provinceIdx = -1;

        //省份数据改变监听
        dropList1.onValueChanged.AddListener(drop1ListenValueChanged);



    }
    #endregion
    /// <summary>
    /// The text always changes; repeat calls only toggle the flag. First call at 0s shows the bar
    /// and schedules CloseHint at 5s. A second call at 2s clears the flag, so at 5s CloseHint sets
    /// it again and reschedules, and the bar hides at 10s.
    /// </summary>
    public void SetHint(string str)
    {
        Bar_Hint.GetComponent<TextMeshProUGUI>().text = str;
        if (Show_hint == true)
        {
            Show_hint = false;
        }
        else
        {
            Bar_Hint.SetActive(true);
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
    }
    void CloseHint()
    {
        if (Show_hint == true)
        {
            Show_hint = false;
            Bar_Hint.SetActive(false);
        }
        else
        {
            Show_hint = true;
            Invoke("CloseHint", 5f);
        }
    }
    public void onYesButtonClicked()
    {
        // Ignores clicks while a submit is still in flight.
        if (isclick)
        {
            return;
        }
        #region "信息检查"

        // Checks stop at the first bad field: it gets noSprite and a hint, earlier fields get
        // yesSprite, later ones keep their look.
        if (accountName.text == null || accountName.text.Length == 0)
        {
            SetHint("请输入姓名");
            accountName.GetComponent<Image>().sprite = noSprite;
            return;
        }
        else
        {
            accountName.GetComponent<Image>().sprite = yesSprite;
        }

        if (age.text == null || age.text.Length == 0)
        {
            SetHint("请输入年龄");
            age.GetComponent<Image>().sprite = noSprite;
            return;
        }
        else
        {
            age.GetComponent<Image>().sprite = yesSprite;
        }
        if (gradeIdx < 0)
        {
            gradeDrop.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择年级");
            return;
        }
        else {
            gradeDrop.GetComponent<Image>().sprite = yesSprite;
        }
        // Only the length is checked (exactly 11 characters), not whether they are digits.
        if (phone.text.Length != 11)
        {
            SetHint("请输入正确的手机号");
            phone.GetComponent<Image>().sprite = noSprite;
            return;
        }
        else {
            phone.GetComponent<Image>().sprite = yesSprite;
         }
        // All four region levels must be chosen; each missing level marks its own dropdown.
        if (provinceIdx < 0)
        {
            dropList1.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        else {
            dropList1.GetComponent<Image>().sprite = yesSprite;
        }
        if (cityIdx < 0)
        {
            dropList2.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        else
        {
            dropList2.GetComponent<Image>().sprite = yesSprite;
        }
        if (countyIdx < 0)
        {
            dropList3.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        else {
            dropList3.GetComponent<Image>().sprite = yesSprite;
        }
        if (townsIdx < 0)
        {
            dropList4.GetComponent<Image>().sprite = noSprite;
            SetHint("请选择地区");
            return;
        }
        else
        {
            dropList4.GetComponent<Image>().sprite = yesSprite;
        }
        #endregion
        // Set before the request starts; SenPost clears it at its end.
        isclick = true;
        WWWForm from = new WWWForm();
        from.AddField("account", Data.loginData.data.account);
        int pAge = 0;
        try
        {
             // Non-numeric age text falls back to 0 instead of stopping the submit.
             pAge = int.Parse(age.text);
        }
        catch (System.Exception) { }
        from.AddField("age", pAge);
        from.AddField("username", accountName.text);
        from.AddField("addr", countyData.children[townsIdx].code);
        from.AddField("grade", int.Parse(gradeList[gradeIdx]));
        from.AddField("tel", phone.text);
        // WeChat is optional; when given it is trimmed before sending.
        if (weChat.text != null && weChat.text != "")
        {
            from.AddField("wx", weChat.text.Trim());
        }

        from.AddField("software", "AI");
        from.AddField("types", "PC");


        StartCoroutine(SenPost(from, Constants.SaveCheckUserUrl));

    }


    private System.Collections.IEnumerator SenPost(WWWForm from, string Url)
    {
        WWW postData = new WWW(Url, from);
        byte[] bytes = from.data;
        // The form body is decoded as UTF-8 only to log it after the URL.
        string tmpText = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        Debug.Log(postData.url + "?" + tmpText);
        yield return postData;
        //网络错误
        if (postData.error != null)
        {
            // Network errors show a hint and are passed to LogManager.WebLog with the form.
            Debug.Log(postData.error);
            SetHint("网路错误");
            LogManager.WebLog(postData.url, from, postData.error);
        }
        else
        {

            Debug.Log(postData.text);
            // Stays -1 if the reply is not JSON or has no usable code, which then counts as
            // failure.
            int pCode = -1;
            try
            {
                var jsonData = LitJson.JsonMapper.ToObject(postData.text);
                pCode = int.Parse(jsonData["code"].ToString());
            }
            catch (System.Exception) { }
            // 200 and 201 both count as success and close the panel.
            if (pCode == 200 || pCode == 201)
            {
                Debug.Log("注册成功");
                gameObject.SetActive(false);
            }
            else {
                SetHint("参数缺失或错误");
                LogManager.WebLog(postData.url, from, pCode.ToString());
            }
        }

        // Reached on every path, so a new submit is possible after either outcome.
        isclick = false;
    }



    /// <summary>
    /// Must be called before Start; Start reads both values and fills the province list from
    /// pPcasCodeList.
    /// </summary>
    public void InitPcasCodeList(List<PcasCodeData> pPcasCodeList, bool pIsQuit)
    {
        pcasCodeList = pPcasCodeList;
        isQuit = pIsQuit;
    }
}
