/*
 * On enable it switches the circle to BOOK, destroys the items created last time and requests the
 * mistakes list. On success it sorts Data.mistakesDataList.result newest first by prcTs. It then
 * clones wordItem once per entry, showing the entry's titleID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MistakesPanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public GameObject wordItem;
    List<GameObject> itemList;
    private void OnEnable()
    {
        CircleMamager.Get.ChangeCircle(CircleType.BOOK);
        if(itemList == null)
        {
            itemList = new List<GameObject>();
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            Destroy(itemList[i]);
        }
        itemList.Clear();

        StartCoroutine(InitWeb());
    }

    IEnumerator InitWeb()
    {
       // Init runs only when the callback reports success. On failure the list stays empty.
       yield return  WebTools.GetMistakes((b) => {
           if (b)
            {
                Init();
           }
        });
    }

    public List<MistakesData> mistakesDatas;
    void Init()
    {
        // The sorted list replaces the shared Data.mistakesDataList.result, and mistakesDatas
        // references that same list, so both see the descending order.
        Data.mistakesDataList.result = Data.mistakesDataList.result.OrderByDescending(mo => mo.prcTs).ToList();
        mistakesDatas = Data.mistakesDataList.result;
        foreach (var item in Data.mistakesDataList.result)
        {
            var temp = Instantiate(wordItem, wordItem.transform.parent);
            temp.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = item.titleID;
            temp.SetActive(true);
            itemList.Add(temp);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
