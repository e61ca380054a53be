// Part of the player, the stand-in for Unity's part of running the app: builds the scenes of the dialogue games
// (issue 12) from the project's classes, on the frame of PassageGameFrame, with the children and templates their code
// looks for.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    /// <summary>DialogueListenWrite: hear each line and type its missing words.</summary>
    public static class DialogueListenWriteScene
    {
        public const string Name = "DialogueListenWrite";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<DialogueListenWrite>();
            Wire(game);
            game.setInputFields = PassageGameFrame.InputFields(game.transform);
            game.sentenceItem = PassageGameFrame.SentenceItem(game.transform);
            game.inputNavigator = Add<DiaInputNavigator>("InputNavigator", game.setInputFields.transform);
            game.hintObj.SetActive(false);
            game.okButton.AddComponent<Button>().onClick.AddListener(game.onOkButtonClicked);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            PassageGameFrame.Wake(game);
        }
    }

    /// <summary>DIaWrite: type each line heard, three tries a line.</summary>
    public static class DIaWriteScene
    {
        public const string Name = "DIaWrite";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<DIaWrite>();
            game.QueAudio = Add<AudioSource>("QueAudio", game.transform);
            Wire(game);
            game.Hint.AddComponent<DWHint>();
            game.Hint.SetActive(false);
            game.NoEnter.SetActive(false);
            Add<Button>("OkButton", game.transform).onClick.AddListener(game.EndInput);
            PassageGameFrame.Wake(game);
        }
    }
}

namespace Player
{
    /// <summary>
    /// DialougeSort_Reading: the lines of a chunk (up to four) are tapped from the shuffled list (pObj items) into the
    /// speakers' slots (sentenceItem items); a tapped slot gives its line back.
    /// </summary>
    public static class DialougeSort_ReadingScene
    {
        public const string Name = "DialougeSort_Reading";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<DialougeSort_Reading>();
            game.sentenceItem = Item("SentenceItem", Go("Slots", game.transform).transform, true);
            game.sentenceItem.GetComponent<Button>().onClick.AddPersistentListener(game.sentenceItem, nameof(SentenceItem_Sort.onButtonClicked));
            game.pObj = Item("LineItem", Go("Lines", game.transform).transform, false);
            game.pObj.GetComponent<Button>().onClick.AddPersistentListener(game, nameof(DialougeSort_Reading.onRightButtonClick), game.pObj);
            Wire(game);
            Add<Button>("OkButton", game.transform).onClick.AddListener(game.onOkButtonClicked);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            PassageGameFrame.Wake(game);
        }

        static SentenceItem_Sort Item(string name, Transform parent, bool withName)
        {
            var item = Add<SentenceItem_Sort>(name, parent, false);
            item.gameObject.AddComponent<Image>();
            item.gameObject.AddComponent<Button>();
            if (withName) item.nameText = Add<TextMeshProUGUI>("NameText", item.transform);
            item.sentenceText = Add<TextMeshProUGUI>("SentenceText", item.transform);
            return item;
        }
    }
}
