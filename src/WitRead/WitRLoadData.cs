using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ABReader.MyUI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Loads the data of WitRead (smart reading) from the app's server: the article cards of the three
/// sections, the stages of an article, the content of a stage, and the words looked up; and saves a
/// stage's score. Audio and pictures are downloaded once into temporaryCachePath/WTR and loaded
/// from there afterwards.
/// </summary>
public class WitRLoadData
{
    private static WitRLoadData instance;
    public static WitRLoadData Instance()
    {
        if (instance == null)
            instance = new WitRLoadData();
        return instance;
    }

    /// <summary>
    /// The article cards of the three sections.
    /// </summary>
    public WitRCard[] _WitRCards = new WitRCard[3];
    /// <summary>
    /// The stages of the article opened last.
    /// </summary>
    public WitRLink _WitRLink;
    /// <summary>
    /// The content of the stages loaded, by article id and stage number.
    /// </summary>
    public Dictionary<string, LearnLink> _LearnData = new Dictionary<string, LearnLink>();
    /// <summary>
    /// The words looked up, by word.
    /// </summary>
    public Dictionary<string, Wtr_WordData> _WtrWord = new Dictionary<string, Wtr_WordData>();

    public static string CachePath => Application.temporaryCachePath + "/WTR";

    static string Url(string name) => Constants.ServerUrl + "/WitRead/" + name;

    static IEnumerator Post(string url, WWWForm form, Action<string> onText)
    {
        WWW postData = new WWW(url, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);
            onText(null);
            yield break;
        }
        onText(postData.text);
    }

    static WWWForm Form()
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        return form;
    }

    /// <summary>
    /// Loads the cards of the three sections; a section that fails keeps code 0.
    /// </summary>
    public IEnumerator LoadWitRCard(Action action)
    {
        for (int i = 0; i < _WitRCards.Length; i++)
        {
            WWWForm form = Form();
            form.AddField("section", i + 1);
            int index = i;
            yield return Post(Url("GetWitRCard"), form, text =>
                _WitRCards[index] = text == null ? new WitRCard() : JsonUtility.FromJson<WitRCard>(text));
        }
        action?.Invoke();
    }

    public IEnumerator LoadWitRLink(string id, Action action)
    {
        WWWForm form = Form();
        form.AddField("number", id);
        yield return Post(Url("GetWitRLink"), form, text =>
            _WitRLink = text == null ? new WitRLink() : JsonUtility.FromJson<WitRLink>(text));
        action?.Invoke();
    }

    /// <summary>
    /// Loads the content of a stage of the article, kept under id + stage.
    /// </summary>
    public IEnumerator LoadLinks(string id, int link, Action action)
    {
        WWWForm form = Form();
        form.AddField("number", id);
        form.AddField("link", link);
        LearnLink data = null;
        yield return Post(Url("GetWitRLearn"), form, text =>
            data = text == null ? new LearnLink() : JsonUtility.FromJson<LearnLink>(text));
        _LearnData[id + link] = data;
        action?.Invoke();
    }

    /// <summary>
    /// Looks a word up once; the action runs whether or not it was found.
    /// </summary>
    public IEnumerator LoadWord(string cardNumber, string word, Action action)
    {
        if (!_WtrWord.ContainsKey(word))
        {
            Debug.Log("文章" + cardNumber + "查词：" + word);
            yield return WebTools.LoadWord(word, (wordData, ok) =>
            {
                if (ok)
                    _WtrWord[word] = wordData;
            });
        }
        action?.Invoke();
    }

    public IEnumerator SetScoreP(DataSave save) => SetScore(save, "SetWitRScoreP");
    public IEnumerator SetScoreS(DataSave save) => SetScore(save, "SetWitRScoreS");
    public IEnumerator SetScoreL(DataSave save) => SetScore(save, "SetWitRScoreL");

    IEnumerator SetScore(DataSave save, string name)
    {
        WWWForm form = Form();
        form.AddField("number", save.number ?? "");
        form.AddField("score", save.score ?? "");
        form.AddField("grade", save.grade ?? "");
        form.AddField("usersel", save.usersel ?? "");
        form.AddField("timestamp", save.timestamp ?? "");
        form.AddField("spendTime", save.spendTime);
        form.AddField("before", save.before ?? "");
        yield return Post(Url(name), form, text => Debug.Log("保存成绩：" + text));
    }

    /// <summary>
    /// The file of a downloaded address: the given name, or the address's file name.
    /// </summary>
    static string CacheFile(string url, string name) => Path.Combine(CachePath, string.IsNullOrEmpty(name) ? Path.GetFileName(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).LocalPath : url) : name);

    static IEnumerator Fetch(string url, string file, Action<byte[]> onBytes)
    {
        if (File.Exists(file))
        {
            onBytes(File.ReadAllBytes(file));
            yield break;
        }
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.Log("下载失败：" + url + " " + request.error);
            onBytes(null);
            yield break;
        }
        Directory.CreateDirectory(CachePath);
        File.WriteAllBytes(file, request.downloadHandler.data);
        onBytes(request.downloadHandler.data);
    }

    /// <summary>
    /// Puts the audio of the address on the AudioSource in the target, then runs the action.
    /// </summary>
    public IEnumerator LoadAudio(string url, Transform target, Action action = null, string name = null)
    {
        if (string.IsNullOrEmpty(url))
            yield break;
        string file = CacheFile(url, name);
        bool loaded = false;
        yield return Fetch(url, file, bytes => loaded = bytes != null);
        AudioSource source = target.GetComponentInChildren<AudioSource>();
        if (loaded && source != null)
        {
            WWW local = new WWW(new Uri(file).AbsoluteUri);
            yield return local;
            if (local.error == null)
                source.clip = local.GetAudioClip();
        }
        action?.Invoke();
    }

    /// <summary>
    /// Puts the picture of the address on the Image in the target.
    /// </summary>
    public IEnumerator LoadImage(string url, Transform target, string name)
    {
        if (string.IsNullOrEmpty(url))
            yield break;
        yield return Fetch(url, CacheFile(url, name), bytes =>
        {
            if (bytes == null)
                return;
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            Image image = target.GetComponentInChildren<Image>();
            if (image != null)
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        });
    }

    /// <summary>
    /// Loads the cards' pictures one after another.
    /// </summary>
    public IEnumerator LoadCardImage(List<CardImage> images)
    {
        foreach (CardImage image in images)
            yield return LoadImage(image.URL, image.BG, image.Name);
    }
}
