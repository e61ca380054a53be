// Part of the player, the stand-in for Unity's part of running the app: the AppMain pages of the books, courses and
// units (the book grid, the download popup, the bookshelf, the course books, the course, the units, the basic-book
// units, the cyclopedia and the IPA page): the objects, item templates and children their code finds, in their
// plainest form. A template stays hidden where the code instantiates it and shows the copy.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class BooksPages
    {
        public static void BuildPages(PageManager pages)
        {
            // The scene's GradeBooksPanel loads the textbook course when the main menu first comes up.
            Go("GradeBooksPanel", pages.mainPanel.transform).AddComponent<GradeBooksPanel>();

            var download = pages.downloadImage.GetComponentInChildren<DownloadImage>(true);
            download.gameObject.SetActive(false);
            pages.downloadImage.SetActive(true);

            BuildBooks(pages.booksPanel.GetComponent<BooksPanel>(), download);
        }

        /// <summary>A hidden template with the given components, under the parent.</summary>
        static GameObject Template(string name, Transform parent)
        {
            var go = Go(name, parent, false);
            return go;
        }

        /// <summary>A button or object with a label and an image, as the code reads them from its children.</summary>
        static void Labelled(GameObject go)
        {
            if (go.GetComponentInChildren<TextMeshProUGUI>(true) == null) Add<TextMeshProUGUI>("Label", go.transform);
            if (go.GetComponent<Image>() == null) go.AddComponent<Image>();
        }

        static void BuildBooks(BooksPanel books, DownloadImage download)
        {
            books.downloadImage = download;
            var item = Template("BookItem", books.transform).AddComponent<BookItem>();
            Wire(item);
            foreach (var hidden in new Component[] { item.updateButton, item.downButton, item.deleteButton }) hidden.gameObject.SetActive(false);
            foreach (var hidden in new[] { item.scoreImage, item.newImage, item.newUpdateImage }) hidden.SetActive(false);
            books.bookItem = item;
            foreach (var button in new[] { books.gradeTypeObj, books.downButton, books.deletlButton, books.yesButton, books.noButton }) Labelled(button);
            books.versionObj.SetActive(false);
            Labelled(books.versionObj);
            books.versionObj.AddComponent<Button>();
            Go("NewUpdateImage", books.versionObj.transform, false);
            Add<Toggle>("Toggle", books.versionObj.transform, false).gameObject.AddComponent<Image>();
            books.GradeTypeButtons = System.Enum.GetNames(typeof(Constants.GradeType)).Select(n => { var b = Go(n + "Button", books.transform); Labelled(b); return b; }).ToArray();
            books.dotweenList = Enumerable.Range(0, 8).Select(i => Go("Tween" + i, books.transform).transform).ToArray();
        }
    }
}
