// Stand-in for DevionGames UIWidgets, a third-party Unity asset that no registry serves: written from its callers
// in src/. A widget shows and closes its object; a dialog box shows a title, a text and its buttons (objects named and
// labelled by their texts) and reports the index of the button clicked; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DevionGames.UIWidgets
{
    public class UIWidget : MonoBehaviour
    {
        public bool IsVisible => gameObject.activeSelf;
        public virtual void Show() { gameObject.SetActive(true); transform.SetAsLastSibling(); }
        public virtual void Close() => gameObject.SetActive(false);
    }

    public class DialogBox : UIWidget
    {
        public Text title;
        public Text text;
        public string[] Buttons { get; private set; } = new string[0];
        Action<int> result;
        readonly List<GameObject> buttonObjects = new List<GameObject>();

        public virtual void Show(string title, string text, params string[] buttons) => Show(title, text, null, buttons);
        public virtual void Show(string title, string text, Action<int> result, params string[] buttons)
        {
            if (this.title != null) this.title.text = title;
            if (this.text != null) this.text.text = text;
            this.result = result;
            Buttons = buttons ?? new string[0];
            foreach (var old in buttonObjects) Destroy(old);
            buttonObjects.Clear();
            for (int i = 0; i < Buttons.Length; i++)
            {
                int index = i;
                var button = new GameObject(Buttons[i], typeof(RectTransform));
                button.transform.SetParent(transform, false);
                button.AddComponent<Button>().onClick.AddListener(() => OnButtonClick(index));
                var label = new GameObject("Text", typeof(RectTransform));
                label.transform.SetParent(button.transform, false);
                label.AddComponent<Text>().text = Buttons[i];
                buttonObjects.Add(button);
            }
            Show();
        }
        /// <summary>A click on the button of that index: the dialog closes unless the result handler keeps it, as its callers do.</summary>
        public void OnButtonClick(int index)
        {
            var r = result;
            if (r == null) Close(); else r(index);
        }
    }
}
