// Part of the player, the stand-in for Unity's part of running the app: the scenes of the word games that Director
// loads by name. Each holds the object GameController (the game's class, which GameModule and its top bar find by that
// name, with the AudioController beside it) under a Canvas, and the prefabs GameModule loads (GameTopBar,
// ConfirmGroup). Where a scene's name carries no class, its builder says which class plays it and in which mode.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class GameScenes
    {
        /// <summary>The prefabs every game scene loads: the top bar, and the confirm dialog of AppMain.</summary>
        public static void RegisterPrefabs()
        {
            AppMainScene.RegisterPrefabs();
            Resources.RegisterPrefab(Constants.pathPrefabRes + "GameTopBar", () =>
            {
                var go = new GameObject("GameTopBar", typeof(RectTransform));
                var bar = go.AddComponent<GameTopBarCtrl>();
                Wire(bar);
                bar.pauseMenu.SetActive(false);
                bar.wordPauseMenu.SetActive(false);
                bar.wordPauseYesButton.transform.SetParent(bar.wordPauseMenu.transform, false);
                bar.wordPauseNoButton.transform.SetParent(bar.wordPauseMenu.transform, false);
                bar.continueButton.transform.SetParent(bar.pauseMenu.transform, false);
                bar.quitButton.transform.SetParent(bar.pauseMenu.transform, false);
                // The answer card: a template under the card row, cloned for each element; three sprites by state.
                var row = Go("Cards", go.transform);
                bar.card.transform.SetParent(row.transform, false);
                bar.card.AddComponent<Image>();
                Add<TextMeshProUGUI>("Text", bar.card.transform);
                Add<TextMeshProUGUI>("Text", bar.cardButton.transform);
                bar.cardButtonSpriteList = new Sprite[3];
                return go;
            });
        }

        /// <summary>
        /// A game scene: the Canvas, and GameController holding the game's class with its fields given (Wire), made
        /// inactive so that the caller can finish it before it wakes. Call Wake() when done.
        /// </summary>
        public static T Controller<T>(Dictionary<string, int> sizes = null) where T : MonoBehaviour
        {
            RegisterPrefabs();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var controller = Go(Constants.objGameController, canvas.transform, false);
            controller.AddComponent<AudioSource>();
            controller.AddComponent<AudioController>();
            var game = controller.AddComponent<T>();
            Wire(game, sizes);
            return game;
        }

        public static void Wake(Component game) => game.gameObject.SetActive(true);

        /// <summary>A choice card: a button with its text and the right and wrong marks it shows after the answer.</summary>
        public static Transform Card(string name, Transform parent)
        {
            var card = Add<Button>(name, parent).transform;
            Add<Image>("CorrectImage", card, false);
            Add<Image>("WrongImage", card, false);
            return card;
        }

        /// <summary>A TMP input field as the prefab has it: its text under "Text Area/Text".</summary>
        public static void TextArea(TMP_InputField input)
        {
            var area = Go("Text Area", input.transform);
            input.textComponent.transform.SetParent(area.transform, false);
        }

        /// <summary>
        /// The answer and letter rows of the spelling game: slot and tile templates with their "Image/Text", and the
        /// slot's "Text" (the expected letter, hidden until ShowAnswer shows it).
        /// </summary>
        public static void SpellRows(WordSpellGame game)
        {
            var rows = Go("Rows", game.transform);
            foreach (var name in new[] { "prefab1", "prefab2" })
            {
                var row = Go(name == "prefab1" ? "AnswerRow" : "LetterRow", rows.transform);
                var tile = Add<Image>(name, row.transform).transform;
                var image = Add<Button>("Image", tile);
                Add<TextMeshProUGUI>("Text", image.transform);
                Set(game, name, tile);
            }
            Add<TextMeshProUGUI>("Text", game.prefab1, false);
            game.timerImage.gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>The scene "WordCard": WordSpellGame in listening mode (its playButton is set, its wordText is not).</summary>
    public static class WordCardScene
    {
        public const string Name = "WordCard";

        public static void Build()
        {
            var game = GameScenes.Controller<WordSpellGame>();
            game.wordText = null;
            GameScenes.SpellRows(game);
            GameScenes.Wake(game);
        }
    }

    /// <summary>The scene "WordCard8_Reading": WordSpellGame in reading mode (its wordText is set, its playButton is not).</summary>
    public static class WordCard8ReadingScene
    {
        public const string Name = "WordCard8_Reading";

        public static void Build()
        {
            var game = GameScenes.Controller<WordSpellGame>();
            game.playButton = null;
            GameScenes.SpellRows(game);
            GameScenes.Wake(game);
        }
    }

    /// <summary>The scene "WordCard3_Listening": WordCard3_Listening with its four meaning cards.</summary>
    public static class WordCard3ListeningScene
    {
        public const string Name = "WordCard3_Listening";

        public static void Build()
        {
            var game = GameScenes.Controller<WordCard3_Listening>();
            var cards = Go("Cards", game.transform);
            game.cardImage = Enumerable.Range(0, 4).Select(i => GameScenes.Card("Card" + i, cards.transform)).ToList();
            foreach (var card in game.cardImage) Add<TextMeshProUGUI>("Text", card);
            GameScenes.Wake(game);
        }
    }

    /// <summary>The scene "WordCard4_Listening": WordCardGame4 (hear the word and type it; a typing game).</summary>
    public static class WordCard4ListeningScene
    {
        public const string Name = "WordCard4_Listening";

        public static void Build()
        {
            var game = GameScenes.Controller<WordCardGame4>();
            GameScenes.TextArea(game.inputField);
            GameScenes.Wake(game);
        }
    }

    /// <summary>The scene "WordCard9_Reading": WordCard9_Reading (read the meaning and type the word).</summary>
    public static class WordCard9ReadingScene
    {
        public const string Name = "WordCard9_Reading";

        public static void Build()
        {
            var game = GameScenes.Controller<WordCard9_Reading>();
            GameScenes.TextArea(game.inputField);
            // The word asked for, shown only after misses (ShowWord).
            game.answerText.gameObject.SetActive(false);
            GameScenes.Wake(game);
        }
    }

    /// <summary>The scene "TestReading": TestReading (the older variant of typing the word from its meaning).</summary>
    public static class TestReadingScene
    {
        public const string Name = "TestReading";

        public static void Build() => GameScenes.Wake(GameScenes.Controller<TestReading>());
    }
}

namespace Player
{
    /// <summary>
    /// The scene "CrossWordGame": CrossWordGame. The Canvas object of its fields carries CDarg (a click picks a piece up
    /// by one of its letters, tagged "letter", the next click drops it) with the body a carried piece hangs from; the
    /// letter template shows its two colour layers, its letter and the numbers of the words it starts; the pieces
    /// stand in Puzzles; the word cards (CwordTran) in WordBar; the number buttons in NumBar; three bars: start,
    /// puzzle, finished puzzle.
    /// </summary>
    public static class CrossWordGameScene
    {
        public const string Name = "CrossWordGame";

        public static void Build()
        {
            var game = GameScenes.Controller<CrossWordGame>();
            game.Bars = new[] { "StartBar", "PuzzleBar", "OverBar" }.Select(name => Go(name, game.transform)).ToArray();
            // Named Board: GameModule finds the scene's Canvas by name. CDarg carries a piece to the pointer's screen
            // pixels, kept in its box: the board is a canvas of its own in those pixels, its pieces in the box's middle.
            var board = new GameObject("Board", typeof(RectTransform)).transform;
            board.gameObject.AddComponent<Canvas>();
            game.Canvas = board;
            var carry = board.gameObject.AddComponent<CrossWord.CDarg>();
            carry._DargBody = Go("DargBody", board);
            game.Puzzles.SetParent(board, false);
            game.Puzzles.position = new Vector3((carry.X_min + carry.X_max) / 2, (carry.Y_min + carry.Y_max) / 2);
            game.Puzzles.gameObject.AddComponent<GridLayoutGroup>();
            carry.Puzzles = game.Puzzles;
            game._Con.SetParent(board, false);

            // The letter: colour layers (child 0), its letter (1), the number of a word going down (2) and across (3).
            var letter = Go("letter", game.transform, false);
            letter.tag = "letter";
            letter.AddComponent<Image>();
            letter.AddComponent<Shadow>().enabled = false;
            var layers = Go("Layers", letter.transform).transform;
            Add<Image>("Layer0", layers).color = Color.white;
            Add<Image>("Layer1", layers).color = Color.white;
            Add<Text>("Letter", letter.transform);
            foreach (var number in new[] { "DownNumber", "AcrossNumber" }) Add<Text>("Text", Go(number, letter.transform, false).transform);
            letter.SetActive(true);
            letter.transform.SetParent(Go("Templates", game.transform, false).transform, false);
            game._LPrefab = letter;
            game._PPrefab = Go("Piece", letter.transform.parent);
            game._colors = new List<Color> { Color.red, Color.green, Color.blue, Color.yellow };

            // The meaning cards: the meaning, and the button (it picks the card) with its number badge (child 0) and wrong
            // mark (child 1).
            var card = Add<CwordTran>("WordCard", letter.transform.parent);
            card.text = Add<Text>("Text", card.transform);
            card.Btn = Add<Button>("Btn", card.transform);
            card.Btn.onClick.AddPersistentListener(card, nameof(CwordTran.BtnClick));
            Add<Text>("Text", Go("Number", card.Btn.transform, false).transform);
            Go("Wrong", card.Btn.transform, false);
            card.gameObject.SetActive(false);
            game.WordPrefab = card.gameObject;

            // Four number buttons under the numbers' bar; each picks its word (NumClick with its number).
            game.NumBar.SetParent(Go("Numbers", game.transform).transform, false);
            for (int i = 1; i <= 4; i++)
            {
                var button = Add<Button>("Num" + i, game.NumBar);
                int number = i;
                button.onClick.AddListener(() => game.NumClick(number));
            }
            Add<Text>("Text", game._SelectWord);
            game._SelectWord.gameObject.SetActive(false);
            Add<Button>("StartButton", game.Bars[0].transform).onClick.AddListener(game.StartGame);
            Add<Button>("NextButton", game.Bars[2].transform).onClick.AddListener(game.NextBtnClick);
            game.OverBtn.onClick.AddListener(game.OverBtnClick);
            GameScenes.Wake(game);
        }
    }
}

namespace Player
{
    /// <summary>
    /// What the spoken word games find beside their class: CoreEngine with its VoiceModule (the record, stop, model and
    /// replay buttons, the score texts and chart; the stop button stands on its timer pie), and SingsoundEngine, the
    /// speech engine the recording goes to. Made once the game's GameController is awake: the VoiceModule finds it.
    /// </summary>
    public static class SpeakingParts
    {
        /// <summary>CoreEngine stands on the game's object: the speech results go to the GameModule beside it.</summary>
        public static void Build(GameModule game) => Build(game.gameObject.AddComponent<CoreEngine>());

        public static void Build(CoreEngine core)
        {
            var voice = Add<AILayer.VoiceModule>("VoiceModule", core.transform.parent, false);
            Wire(voice);
            // Each button stands on its timer pie (the record, model and replay times run on them).
            foreach (var button in new[] { voice.recordButton, voice.stopButton, voice.modelButton, voice.replayButton })
                button.transform.SetParent(Add<CP.ProChart.PieChart>(button.name + "Pie", voice.transform).transform, false);
            voice.recordButton.AddComponent<Button>().onClick.AddListener(voice.onRecordButtonClicked);
            voice.stopButton.AddComponent<Button>().onClick.AddListener(voice.onStopButtonClicked);
            voice.modelButton.AddComponent<Button>().onClick.AddListener(voice.onModelButtonClicked);
            voice.replayButton.AddComponent<Button>().onClick.AddListener(voice.onReplayButtonClicked);
            voice.stopButton.SetActive(false);
            Add<Image>("Badge", voice.transform).transform.SetParent(voice.transform, false);
            voice.wordScoreText.transform.SetParent(voice.transform.Find("Badge"), false);
            // The word's sound bars: the inactive bar template (its label and ScoreImage) in the content of a scroll view
            // (IPAScroll/Viewport/Content), which SetIpaBar fills with a bar per sound.
            var scroll = Add<ScrollRect>("IPAScroll", voice.transform);
            var content = Go("Content", Go("Viewport", scroll.transform).transform);
            content.AddComponent<ContentSizeFitter>();
            voice.iPAPanel.transform.SetParent(content.transform, false);
            Add<TextMeshProUGUI>("Text", voice.iPAPanel.transform);
            Add<Image>("ScoreImage", voice.iPAPanel.transform);
            voice.iPAPanel.SetActive(false);
            core.voiceModule = voice;
            Go("SpeechEngine", core.transform.parent).AddComponent<SingsoundEngine>();
            voice.gameObject.SetActive(true);
        }
    }

    /// <summary>The scene "BasicWord": BasicWord (say the word shown on its card).</summary>
    public static class BasicWordScene
    {
        public const string Name = "BasicWord";

        public static void Build()
        {
            var game = GameScenes.Controller<BasicWord>();
            game.wordCard = Add<WordCard>("WordCard", game.transform);
            Wire(game.wordCard);
            // The next button, shown once the word is scored: it scores the word (SpeakEvaluate) and goes on.
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onNextButtonClicked);
            GameScenes.Wake(game);
            SpeakingParts.Build(game);
        }
    }

    /// <summary>The scene "BasicWord3": BasicWord3 (pick the word's meaning among up to four, then say it).</summary>
    public static class BasicWord3Scene
    {
        public const string Name = "BasicWord3";

        static BasicWordItem Item(string name, Transform parent, BasicWord3 game, BasicWordItemType type)
        {
            var item = Add<BasicWordItem>(name, parent);
            item.type = type;
            item.basicWord3 = game;
            Wire(item);
            item.spriteList = new Sprite[2];
            // The item's own record buttons (in its button pane), which the shared VoiceModule takes over while it
            // records; the stop, model and replay buttons stand on their timer pies as the VoiceModule's do.
            item.recordButton.transform.SetParent(item.buttonPane.transform, false);
            var pie = Add<CP.ProChart.PieChart>("RecordPie", item.buttonPane.transform);
            item.stopButton.transform.SetParent(pie.transform, false);
            item.replayButton.transform.SetParent(Add<CP.ProChart.PieChart>("ReplayPie", item.buttonPane.transform).transform, false);
            item.modelButton.transform.SetParent(Add<CP.ProChart.PieChart>("ModelPie", item.buttonPane.transform).transform, false);
            item.stopButton.gameObject.SetActive(false);
            item.button.onClick.AddPersistentListener(item, nameof(item.onButtonClicked));
            item.recordButton.onClick.AddPersistentListener(item, nameof(item.onRecordButtonClicked));
            item.stopButton.onClick.AddPersistentListener(item, nameof(item.onStopButtonClicked));
            item.modelButton.onClick.AddPersistentListener(item, nameof(item.onModelButtonClicked));
            item.replayButton.onClick.AddPersistentListener(item, nameof(item.onReplayButtonClicked));
            return item;
        }

        public static void Build()
        {
            var game = GameScenes.Controller<BasicWord3>();
            game.wordText.transform.SetParent(Go("WordPane", game.transform).transform, false);
            game.upWordItem = Item("upWordItem", game.transform, game, BasicWordItemType.UP);
            game.wordItem = Item("wordItem", Go("Options", game.transform).transform, game, BasicWordItemType.DOWN);
            game.wordItem.gameObject.SetActive(false);
            Add<TextMeshProUGUI>("Text", game.scoreImage.transform);
            // The button shown once the word is scored: OK scores it (SpeakEvaluate) and goes on.
            game.nextButton.AddComponent<Button>().onClick.AddListener(game.onOkButtonClicked);
            GameScenes.Wake(game);
            SpeakingParts.Build(game);
        }
    }
}
