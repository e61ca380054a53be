// Part of the player, the stand-in for Unity's part of running the app: builds the scenes of the dialogue games
// from the project's classes, on the frame of PassageGameFrame, with the children and templates their code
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

namespace Player
{
    /// <summary>
    /// The Dialogue scene: DialogueGame with the practice module (the dialogue's lines, DialogueContent items in a
    /// scroll view, each with its score panel), the speech path, the wave animation, the go button to the role swap
    /// (SelectRoleCtrl, then the interchange module), and DialogueControl's pause menu and score panel.
    /// </summary>
    public static class DialogueScene
    {
        public const string Name = "Dialogue";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<DialogueGame>();
            var voice = PassageGameFrame.Speech(game);
            voice.recordButton.GetComponent<Button>().onClick.AddListener(game.OnRecordButtonClicked);
            voice.stopButton.GetComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);
            voice.modelButton.GetComponent<Button>().onClick.AddListener(game.OnModelButtonClicked);
            voice.replayButton.GetComponent<Button>().onClick.AddListener(game.OnReplayButtonClicked);

            game.practiceModuleObj = Go("PracticeModule", game.transform);
            var scroll = Add<ScrollRect>("ScrollView", game.practiceModuleObj.transform);
            scroll.verticalScrollbar = Add<Scrollbar>("Scrollbar", scroll.transform);
            var dialogue = Add<Dialogue>("Content", Go("Viewport", scroll.transform).transform, false);
            dialogue.dialoguePrefab = Line(dialogue.transform).transform;
            game.dialogueCtrl = dialogue;
            game.audioVisualization = Add<AudioVisualization2D>("AudioVisualization", game.transform);
            for (int i = 0; i < 5; i++) Go("Bar" + i, game.audioVisualization.transform);
            game.goButtonObj = Add<Button>("GoButton", game.transform).gameObject;
            game.goButtonObj.GetComponent<Button>().onClick.AddListener(game.OnClickGoBtn);
            RoleSwap.Build(game);
            Wire(game);

            var control = Add<DialogueControl>("DialogueControl", game.transform.parent, false);
            Wire(control);
            control.pauseMenu.SetActive(false);
            foreach (var (name, call) in new (string, UnityEngine.Events.UnityAction)[] { ("PauseButton", control.OnClickPauseBtn), ("ContinueButton", control.OnContinueBtn), ("QuitButton", control.OnQuitBtn), ("AchieveButton", control.OnAchieveBtn) })
                Add<Button>(name, control.transform).onClick.AddListener(call);
            control.gameObject.SetActive(true);
            PassageGameFrame.Wake(game);
            dialogue.gameObject.SetActive(true);
        }

        /// <summary>A line of the dialogue (a DialogueContent template): number, name, sentence in its bubble, portrait, score panel.</summary>
        public static DialogueContent Line(Transform parent)
        {
            var line = Add<DialogueContent>("DialogueContent", parent, false);
            line.gameObject.AddComponent<Button>();
            line.selectObj = Go("Select", line.transform, false);
            line.indexText = Add<Text>("IndexText", line.transform);
            line.nameText = Add<Text>("NameText", line.transform);
            line.sentenceText = Add<Text>("SentenceText", Add<Image>("Bubble", line.transform).transform);
            line.meImage = Add<Image>("MeImage", line.transform);
            var score = Add<DialogueSpeakingScoreCtrl_0>("ScoreCtrl", line.transform);
            score.scoreImage = Add<Image>("ScoreImage", score.transform);
            Add<Text>("ScoreLevel", score.scoreImage.transform);
            score.fluencyStarsCtrl = Stars.Row("FluencyStars", score.transform);
            score.accuracyStarsCtrl = Stars.Row("AccuracyStars", score.transform);
            score.integrityStarsCtrl = Stars.Row("IntegrityStars", score.transform);
            line.scoreCtrl = score;
            return line;
        }
    }

    /// <summary>
    /// The role swap of the Dialogue scene: SelectRoleCtrl (a role item per speaker, each with its select button, and
    /// the preview panel of a role's lines), and InterChangeModuleCtrl with its moving list of the dialogue's lines,
    /// where the others' lines play and the learner's are recorded.
    /// </summary>
    public static class RoleSwap
    {
        public static void Build(DialogueGame game)
        {
            var roles = Add<SelectRoleCtrl>("SelectRole", game.transform, false);
            var item = Add<SelectRole_RoleCtrl>("RoleItem", Go("Roles", roles.transform).transform, false);
            Wire(item);
            var select = Add<Button>("SelectButton", item.transform).onClick;
            select.AddPersistentListener(item, nameof(SelectRole_RoleCtrl.OnSelectButtonClicked));
            select.AddPersistentListener(roles, nameof(SelectRoleCtrl.OnSelectButtonClicked));
            Add<Button>("ShowButton", item.transform).onClick.AddPersistentListener(item, nameof(SelectRole_RoleCtrl.OnShowContent));
            roles.roleItemPrefab = item.transform;
            roles.rect = roles.GetComponent<RectTransform>();
            var preview = Add<SelectRole_RoleDialoguePanelCtrl>("RoleDialoguePanel", roles.transform, false);
            // The row of each of the role's lines: the score page's sentence row.
            preview.dialoguePrefab = ScorePage.Sentence(preview.transform);
            Wire(preview);
            Go("_SelectButton", preview.selectButtonImg_2.transform);
            Go("_LastButton", preview.lastButtonTf);
            Go("_NextButton", preview.nextButtonTf);
            item.roleDialoguePanelCtrl = preview;
            roles.roleDialoguePanelCtrl = preview;
            roles.okButton = (Button)Make(typeof(Button), "OkButton", roles.transform);
            roles.okButton.targetGraphic = roles.okButton.GetComponent<Image>();
            Add<TextMeshProUGUI>("Text", roles.okButton.transform);
            roles.okButton.onClick.AddListener(roles.OnOkButtonClicked);
            Add<Button>("AllSelectButton", roles.transform).onClick.AddListener(roles.OnAllSelectButtonClicked);

            var module = Add<InterChangeModuleCtrl>("InterChangeModule", game.transform, false);
            module.dialogueGame = game;
            module.selectRoleCtrl = roles;
            var lines = Add<InterChangeModule_DialogueCtrl>("Lines", module.transform);
            lines.gameObject.AddComponent<VerticalLayoutGroup>();
            lines.dialogueItemPrefab = DialogueScene.Line(lines.transform).transform;
            module.interChangeModule_DialogueCtrl = lines;
            module.dialogueContent = lines.dialogueItemPrefab.GetComponent<DialogueContent>();
            Wire(module);
            module.changeTip.SetActive(false);
            roles.interChangePanel = module.gameObject;
            Wire(roles);
            module.scorePageCtrl = ScorePage.Build(game.transform.parent);

            game.roleCtrl = roles;
            game.interChangeModuleCtrl = module;
            game.interChangeModuleObj = module.gameObject;
            game.maskImageObj = Go("MaskImage", game.transform, false);
        }
    }

    /// <summary>
    /// The dialogue's score page (BBC courses): ScorePageCtrl with the averaged stars, the weak sentences and words,
    /// the replay and report buttons, and GradeReportCtrl's list of the sentence scores with playback.
    /// </summary>
    public static class ScorePage
    {
        public static ScorePageCtrl Build(Transform canvas)
        {
            var page = Add<ScorePageCtrl>("ScorePage", canvas, false);
            var stars = Add<DialogueScoreControl>("Stars", page.transform);
            stars.wordGradeStars = Stars.Row("GradeStars", stars.transform);
            stars.accuracyStars = Stars.Row("AccuracyStars", stars.transform);
            stars.fluencyOverallStars = Stars.Row("FluencyStars", stars.transform);
            stars.integrityStars = Stars.Row("IntegrityStars", stars.transform);
            Wire(stars);
            page.dialogueScoreControl = stars;

            page.sentenceCtrl = Add<ScorePage_SentenceCtrl>("Sentences", page.transform);
            page.sentenceCtrl.sentenceItemPrefab = Sentence(page.sentenceCtrl.transform);

            page.wordCtrl = Add<ScorePage_WordCtrl>("Words", page.transform);
            var word = Add<WordItemCtrl>("WordItem", page.wordCtrl.transform, false);
            Wire(word);
            page.wordCtrl.wordItemPrefab = word.transform;
            RecordPages.WordInfo(page, word);

            var report = Add<GradeReportCtrl>("GradeReport", page.transform, false);
            var item = Add<GradeReportItemCtrl>("ReportItem", Go("Items", report.transform).transform, false);
            item.starsCtrl = Stars.Row("Stars", item.transform);
            Wire(item);
            item.playButton.onClick.AddPersistentListener(item, nameof(GradeReportItemCtrl.OnPlayButtonClicked));
            item.stopBtnObj.AddComponent<Button>().onClick.AddPersistentListener(item, nameof(GradeReportItemCtrl.OnStopButtonClicked));
            item.stopBtnObj.SetActive(false);
            report.itemPrefab = item.transform;
            report.rectTransform = report.GetComponent<RectTransform>();
            page.reportCtrl = report;

            Wire(page);
            foreach (var (name, call) in new (string, UnityEngine.Events.UnityAction)[] { ("ReplayButton", page.OnRePlayButtonClicked), ("ReportButton", page.OnReportButtonClicked) })
                Add<Button>(name, page.transform).onClick.AddListener(call);
            return page;
        }

        /// <summary>A sentence row (SentenceItemCtrl, a hidden template): its text, play button and progress, stop button.</summary>
        public static Transform Sentence(Transform parent)
        {
            var sentence = Add<SentenceItemCtrl>("SentenceItem", parent, false);
            Wire(sentence);
            sentence.playButtonObj.AddComponent<Button>().onClick.AddPersistentListener(sentence, nameof(SentenceItemCtrl.OnPlayButtonClicked));
            sentence.stopButtonObj.SetActive(false);
            return sentence.transform;
        }
    }

    /// <summary>DialougeSpeaking: speak the dialogue line by line (record, model, replay, next and last line).</summary>
    public static class DialougeSpeakingScene
    {
        public const string Name = "DialougeSpeaking";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<DialougeSpeaking>();
            var index = Add<DialogueIndexCtrl>("IndexCtrl", game.transform);
            Wire(index);
            index.lastButton.onClick.AddListener(game.LastDialogueLine);
            index.nextButton.onClick.AddListener(game.NextDialogueLine);
            game.dialogueIndexCtrl = index;
            var score = Add<DialogueSpeakingScoreCtrl>("ScoreCtrl", game.transform, false);
            score.scoreImage = Add<Image>("ScoreImage", score.transform);
            Add<Text>("ScoreLevel", score.scoreImage.transform);
            score.fluencyStarsCtrl = Stars.Row("FluencyStars", score.transform);
            score.accuracyStarsCtrl = Stars.Row("AccuracyStars", score.transform);
            score.integrityStarsCtrl = Stars.Row("IntegrityStars", score.transform);
            game.dialogueSpeakingScoreCtrl = score;
            game.audioVisualization2D = Add<AudioVisualization2D>("AudioVisualization", game.transform);
            Wire(game);
            game.endBuggonObj.AddComponent<Button>().onClick.AddListener(game.EndGame);
            var voice = PassageGameFrame.Speech(game);
            voice.recordButton.GetComponent<Button>().onClick.AddListener(game.OnRecordButton);
            voice.stopButton.GetComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);
            voice.modelButton.GetComponent<Button>().onClick.AddListener(game.OnModuleButton);
            voice.modelStopButton.GetComponent<Button>().onClick.AddListener(game.OnModuleButton);
            voice.replayButton.GetComponent<Button>().onClick.AddListener(game.OnReplayButton);
            PassageGameFrame.Wake(game);
        }
    }

    /// <summary>
    /// ClozeRandom: a line's shuffled words (the right panel's items, DragUI) are dragged into the numbered slots (the
    /// left panel's boxes, ItemBoxCtrl with their SentenceCtrl). Each item template: Box (SentenceCtrl, ItemBoxCtrl,
    /// image) holding item (DragUI) with its Text, and NumText.
    /// </summary>
    public static class ClozeRandomScene
    {
        public const string Name = "ClozeRandom";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<ClozeRandom>();
            var templates = Go("Templates", game.transform, false).transform;
            game.itemPrefab = Slot("Slot", templates);
            game.itemPrefab1 = Slot("Word", templates);
            game.sentenceItem = PassageGameFrame.SentenceItem(game.transform);
            Wire(game, new Dictionary<string, int> { ["rectTransforms"] = 0 });
            game.hintObj.SetActive(false);
            game.playImage.SetActive(false);
            game.okButton.AddComponent<Button>().onClick.AddListener(game.onOkButtonClicked);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            // Shown once a line is checked (Update's Return goes on through it only after the banner).
            game.nextButton.SetActive(false);
            PassageGameFrame.Wake(game);
        }

        static Transform Slot(string name, Transform parent)
        {
            var slot = Go(name, parent).transform;
            var box = Add<SentenceCtrl>("Box", slot);
            box.gameObject.AddComponent<Image>();
            box.gameObject.AddComponent<ItemBoxCtrl>();
            var item = Add<DragUI>("item", box.transform);
            item.gameObject.AddComponent<Image>();
            box.itemText = Add<Text>("Text", item.transform);
            Add<Text>("NumText", slot);
            return slot;
        }
    }

    /// <summary>
    /// DialogueListen and DialogueListenSort: hear each line and fill its gaps (links of the line's text) with the
    /// word buttons, or tap the line's word tiles in order; the lines listed in a scroll view (ScrollViewNevigation).
    /// </summary>
    public static class DialogueListenScenes
    {
        public static void Build<T>() where T : GameModule
        {
            var game = PassageGameFrame.Frame<T>();
            var scroll = Add<ScrollRect>("ScrollView", game.transform);
            var content = Go("Content", Go("Viewport", scroll.transform).transform);
            scroll.content = content.GetComponent<RectTransform>();
            scroll.viewport = content.transform.parent.GetComponent<RectTransform>();
            scroll.gameObject.AddComponent<ScrollViewNevigation>();
            var item = Add<SentenceItem>("SentenceItem", content.transform, false);
            item.numImage = Go("NumImage", item.transform);
            item.numText = Add<Text>("NumText", item.transform);
            item.sentenceText_Pro = Add<TextMeshProUGUI>("SentenceText", item.transform);
            item.image = item.gameObject.AddComponent<Image>();
            item.rectTransforms = new RectTransform[0];
            SceneParts.Set(game, "sentenceItem", item);
            var text = Add<TextMeshProUGUI>("Line", game.transform);
            text.gameObject.AddComponent<TMPro.Examples.TMP_TextSelector_B>();
            SceneParts.Set(game, "m_TextMeshPro", text);
            // The template stays active: the code reads its clone's label (GetComponentInChildren) before showing it.
            var button = (Button)Make(typeof(Button), "WordButton", Go("WordButtons", game.transform).transform);
            Add<Mask>("Mask", button.transform).showMaskGraphic = false;
            SceneParts.Set(game, "wordButton", button);
            Wire(game);
            ((GameObject)typeof(T).GetField("hintObj").GetValue(game)).SetActive(false);
            ((GameObject)typeof(T).GetField("okButton").GetValue(game)).AddComponent<Button>().onClick.AddListener(game.onOkButtonClicked);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            PassageGameFrame.Wake(game);
        }
    }

    public static class DialogueListenSortScene
    {
        public const string Name = "DialogueListenSort";
        public static void Build() => DialogueListenScenes.Build<DialogueListenSort>();
    }

    public static class DialogueListenScene
    {
        public const string Name = "DialogueListen";
        public static void Build() => DialogueListenScenes.Build<DialogueListen>();
    }

    /// <summary>
    /// DialogueReading: each line's shuffled word tiles (VerticalPanel) are tapped up into the line (TopVerticalPanel);
    /// the lines done so far are listed (SentencePrefab_RedingGame) in a scroll view (ScrollViewNevigation).
    /// </summary>
    public static class DialogueReadingScene
    {
        public const string Name = "DialogueReading";

        public static void Build()
        {
            var game = PassageGameFrame.Frame<DialogueReading>();
            var scroll = Add<ScrollRect>("ScrollView", game.transform);
            var content = Go("Content", Go("Viewport", scroll.transform).transform);
            scroll.content = content.GetComponent<RectTransform>();
            scroll.viewport = content.transform.parent.GetComponent<RectTransform>();
            scroll.gameObject.AddComponent<ScrollViewNevigation>();
            var sentence = Add<SentencePrefab_RedingGame>("Sentence", content.transform, false);
            sentence.sentenceText = Add<TextMeshProUGUI>("SentenceText", sentence.transform);
            sentence.nameText = Add<TextMeshProUGUI>("NameText", sentence.transform);
            sentence.bgImage = sentence.gameObject.AddComponent<Image>();
            game.sentencePrefab = sentence;

            var words = Add<VerticalPanel>("WordPanel", game.transform);
            words.HorizontalLayout = Go("Row", words.transform, false).transform;
            var word = Add<WordItem_ReadingGame>("WordItem", words.transform, false);
            word.button = word.gameObject.AddComponent<Button>();
            word.image = word.gameObject.AddComponent<Image>();
            word.contentSize = word.gameObject.AddComponent<ContentSizeFitter>();
            word.wordItemObj = Add<WordItemObj_RedingGame>("WordItemObj", word.transform);
            word.wordItemObj.text = Add<TextMeshProUGUI>("Text", word.wordItemObj.transform);
            words.wordItem = word;
            game.verticalPanel = words;
            game.parent = Go("Words", game.transform).transform;

            var top = Add<TopVerticalPanel>("LinePanel", game.transform);
            top.HorizontalLayout = Go("Row", top.transform, false).transform;
            top.parent = top.transform;
            top.verticalPanel = words;
            game.topVertical = top;
            game.gameObjects = new List<GameObject>();
            Wire(game);
            game.playImage.SetActive(false);
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            game.nextButton.SetActive(false);
            PassageGameFrame.Wake(game);
        }
    }
}
