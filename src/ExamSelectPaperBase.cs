/*
 * Base for a paper picker with type, year and area dropdowns. Init loads similarity data from
 * JSON, sorts it and calls SetDropDown, which subclasses fill in. The option methods clear the
 * dropdowns that depend on the current choice; only the type list is filled here, from
 * selector.type. InitDropdown removes every value-changed listener so fresh ones can be added. The
 * static helpers treat path as a directory and path + na as the file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class ExamSelectPaperBase : MonoBehaviour
{
    public Dropdown examTypeDropdown;
    public Dropdown examYearDropdown;
    public Dropdown examAreaDropdown;
    public GetPaperSimilarityData paperSimilarityData;
    public GetPaperSimilarityData.PaperSimilarityData.PaperData paper;
    protected List<GetPaperSimilarityData.PaperSimilarityData.PaperData> papers = new List<GetPaperSimilarityData.PaperSimilarityData.PaperData>();
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void Init()
    {
        paperSimilarityData = Tools.LoadJson<GetPaperSimilarityData>(Constants.ExamPaperSimilarityDataJsonPath,"similarity.json");
        // Sort with no comparer uses the element type's default comparison and throws if the
        // element type has none.
        paperSimilarityData.data.similarity.Sort();
        SetDropDown();
    }

    protected virtual void SetDropDown()
    {
        


    }

    protected virtual void SetDropDownOptions()
    {
        this.examTypeDropdown.ClearOptions();
        this.examYearDropdown.ClearOptions();
        this.examAreaDropdown.ClearOptions();
        
        // Each level is null-checked, so missing data leaves all three dropdowns empty.
        if (paperSimilarityData != null)
        {
            if (paperSimilarityData.data != null)
            {
                if (paperSimilarityData.data.selector != null)
                {
                    if (paperSimilarityData.data.selector.type != null)
                    {
                        examTypeDropdown.AddOptions(paperSimilarityData.data.selector.type);
                    }
                }
            }

        }
    }

    protected virtual void SetDropDownOptionsByType(string type)
    {
        
        this.examYearDropdown.ClearOptions();
        this.examAreaDropdown.ClearOptions();
    }

    protected virtual void SetDropDownOptionsByTypeAndYear(string type, string year)
    {
        
        this.examAreaDropdown.ClearOptions();
    }

    protected virtual void InitDropdown()
    {
        this.examTypeDropdown.onValueChanged.RemoveAllListeners();
        this.examYearDropdown.onValueChanged.RemoveAllListeners();
        this.examAreaDropdown.onValueChanged.RemoveAllListeners();
    }

    public virtual GetPaperSimilarityData.PaperSimilarityData.PaperData GetPaperData()
    {
        return paper;
    }

    public virtual GetPaperSimilarityData.PaperSimilarityData.PaperData GetPaperData(string id)
    {
        return this.paperSimilarityData.data.FindePaperData(id);
    }

    /// <summary>
    /// Returns 1 to 6 for the first grade name found, checking grade one upward, so a name
    /// containing two grade names gets the lower one; 0 means none matched.
    /// </summary>
    public int GetPaperGrade(string na)
    {
        if (na.Contains("一年级")) return 1;
        if (na.Contains("二年级")) return 2;
        if (na.Contains("三年级")) return 3;
        if (na.Contains("四年级")) return 4;
        if (na.Contains("五年级")) return 5;
        if (na.Contains("六年级")) return 6;
        return 0;

    }

    /// <summary>
    /// The file path is plain concatenation, so path needs a trailing separator: "Data/" with
    /// "a.json" writes Data/a.json, while "Data" would write Dataa.json beside the folder. Output
    /// is pretty-printed.
    /// </summary>
    public static void SaveJson<T>(T t, string path, string na)
    {
        string jsonString = JsonUtility.ToJson(t, true); // JsonUtility是Unity中的Json文件读写类
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        File.WriteAllText(path + na, jsonString);

    }

    public static void SaveData(string path, string na, string jsonStr)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        File.WriteAllText(path + na, jsonStr);

    }

    public static void SaveData<T>(string path, string na, T t)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // Unlike SaveJson, this writes compact JSON.
        string jsonString = JsonUtility.ToJson(t);
        File.WriteAllText(path + na, jsonString);

    }

    public static T LoadJson<T>(string path,string na)
    {
        return JsonUtility.FromJson<T>(GetJsonString(path + na));
    }

    /// <summary>
    /// Returns false with t left at default when the directory is missing or reading and parsing
    /// throw. A file missing from an existing directory ends in the catch.
    /// </summary>
    public static bool LoadJson<T>(string path,string na, out T t)
    {
        bool b = false;
        t = default(T);
        if (!Directory.Exists(path))
        {
            b = false;
            Debug.Log("没有“" + path + na + "”文件");
        }
        else
        {

            try
            {
                t = LoadJson<T>(path,na);
                b = true;
            }
            catch (System.Exception ex)
            {
                b = false;
                Debug.Log(ex.Message);
            }
        }
        return b;
    }

    /// <summary>
    /// Searches path and all its subdirectories and deletes only the first file whose name equals
    /// na; does nothing if the directory is missing.
    /// </summary>
    public static void DeleteFile(string path, string na)
    {
        if (Directory.Exists(path))
        {
            DirectoryInfo direction = new DirectoryInfo(path);
            FileInfo[] files = direction.GetFiles("*", SearchOption.AllDirectories);
            Debug.Log(files.Length);
            if (files.Length != 0)
            {
                for (int _i = 0; _i < files.Length; _i++)
                {
                    if (files[_i].Name.Equals(na))
                    {
                        File.Delete(files[_i].FullName);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// id is a full file path, and the whole file is returned as text.
    /// </summary>
    public static string GetJsonString(string id)
    {
        StreamReader sr = new StreamReader(id);
        string infos = sr.ReadToEnd();
        sr.Close();
        return infos;
    }
}
