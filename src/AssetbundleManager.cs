/*
 * Holds the book list, word and current book asset bundles in static fields shared across scenes,
 * and records the loaded book in bookName. LoadBookBundle loads a book from disk synchronously,
 * and LoadWWW2 loads one through the download cache as a coroutine. Both skip the reload when the
 * name matches bookName and a bundle is held; otherwise they unload the previous book first.
 */
using UnityEngine;
using System.Collections;

public class AssetbundleManager
{
    public static AssetBundle BookBundle;
    public static AssetBundle WordBundle;
    public static AssetBundle BookListBundle;
    private static string bookName;

    public static string BookName
    {
        get => bookName;
        set => bookName = value;
    }

    public static void Init()
    {
        // Unload(true) also destroys assets already loaded from the old list bundle, so objects
        // taken from it stop working.
        if (BookListBundle != null)
            BookListBundle.Unload(true);
        BookListBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/AI/books.ab");
    }

    public static void LoadWordBundle()
    {
        // Loaded once. Later calls keep the existing bundle.
        if (WordBundle == null)
            WordBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/AI/word.ab");
    }

    public static void LoadBookBundle(string tBookName)
    {
        try
        {
            if (bookName == null) bookName = "";
            // bookName stores the Tools.ToLower form here, but LoadWWW2 stores the name as passed.
            // Calling both with differently cased names therefore forces a reload.
            var tempbookname = Tools.ToLower(tBookName);
            if (!bookName.Equals(tempbookname) || BookBundle == null)
            {
                if (BookBundle != null)
                    BookBundle.Unload(true);

                BookBundle = AssetBundle.LoadFromFile(Data.filePath + "/" + tempbookname + ".ab");
                // Set even when LoadFromFile returns null. A repeat call with this name then
                // reloads only because BookBundle is null.
                bookName = tempbookname;
            }

            if (BookBundle == null)
            {
                BookBundle = null;
                Debug.Log("null    " + Data.filePath + "/" + tempbookname + ".ab");
            }

            Debug.Log("[bookname]" + tempbookname);
        }
        catch (System.Exception ex)
        {
            Tools.Error(ex.ToString());
        }
    }

    public static IEnumerator LoadWWW2(string pBookName, System.Action stopCallBak)
    {
        yield return new WaitForSeconds(0.05f);
        if (bookName == null) bookName = "";
        if (!bookName.Equals(pBookName) || BookBundle == null)
        {
            if (BookBundle != null)
                BookBundle.Unload(true);
            var path = Data.filePath + "/" + pBookName + ".ab";
            Debug.Log(path);
            // Polls every half second until the download finishes. On an error it stops without
            // updating bookName or calling stopCallBak.
            using (var www = WWW.LoadFromCacheOrDownload(path, 5))
            {
                while (!www.isDone)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("[errer]" + www.error);

                    yield break;
                }

                BookBundle = www.assetBundle;
            }

            bookName = pBookName;
        }

        if (BookBundle == null)
        {
            BookBundle = null;
            Debug.Log("null    " + Data.filePath + "/" + pBookName + ".ab");
        }

        Debug.Log("[bookname]" + pBookName);


        stopCallBak.Invoke();
    }
}
