using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The dialogue games of unit 1 of SCHOOL_PEP_5 (the dialogue of Amy and Tom), begun behind the card check.</summary>
    public class DialogueTests : PracticeSession
    {
        [Fact]
        public void DialogueListeningAndWritingTypesEachLinesMissingWords()
        {
            OpenBook();
            var game = Play<DialogueListenWrite>("DialogueListenWrite", GameType.Listening, UnitType.DIALOGUELISTENING, dialogue: true);
            var bar = (GameTopBarCtrl)Field(game, "gameTopBar");
            Assert.Equal("1/4", bar.teText.text);
            Assert.Equal("PEP5U1D01", AudioController.Instance.AudioSource.clip.name);
            Assert.Equal("Amy : ", game.sentenceItemList[0].sentenceText.text);
            int gold = Data.mastery.gold;

            foreach (var field in game.setInputFields.onInputFields) field.text = field.name;
            game.okButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal(gold + 5, Data.mastery.gold);
            Assert.Equal("Amy : Hello Tom, how are you?", game.sentenceItemList[0].sentenceText.text);

            // After the banner the next line is asked; a wrong word scores it 0 and the next button shows after a retry.
            Assert.True(RunFrames(() => game.inputNum == 1, 5));
            Assert.Equal("2/4", bar.teText.text);
            Assert.Equal("PEP5U1D02", AudioController.Instance.AudioSource.clip.name);
            game.setInputFields.onInputFields[0].text = "nothing";
            game.onOkButtonClicked();
            Assert.Equal(0, game.element.listListeningScore[1]);
            Assert.Equal(gold + 5, Data.mastery.gold);
            Assert.Equal("Tom : I am fine, thank you.", game.sentenceItemList[1].sentenceText.text);
            foreach (var field in game.setInputFields.onInputFields) field.text = field.name;
            game.onOkButtonClicked();
            Assert.True(game.nextButton.activeSelf);
            Assert.Equal(0, game.element.listListeningScore[1]);
        }

        [Fact]
        public void DialogueDictationGivesThreeTriesALine()
        {
            OpenBook();
            Play<DialogueListenWrite>("DialogueListenWrite", GameType.Listening, UnitType.DIALOGUELISTENING, dialogue: true);
            // DIaWrite is in none of Director's lists: the player loads it by name in the dialogue's run.
            SceneManager.LoadScene("DIaWrite");
            Assert.True(RunFrames(() => Get<DIaWrite>() != null && Get<DIaWrite>().Te.text == "1/4", 3));
            var game = Get<DIaWrite>();
            Assert.Equal("Amy", game.HName.text);
            Assert.Equal("PEP5U1D01", game.QueAudio.clip.name);

            // Right: only the letters count.
            game._Input.text = "hello Tom how are you";
            game.EndInput();
            Assert.Equal("1/4", game.Te.text);
            game._Input.text = "Hello Tom how are you";
            game.EndInput();
            Assert.Equal(100, game.element.listListeningScore[0]);
            Assert.Equal("2/4", game.Te.text);
            Assert.Equal("Tom", game.HName.text);

            // Empty input is no try: the hint shows.
            game._Input.text = "";
            game.EndInput();
            Assert.True(game.Hint.activeSelf);

            // Wrong: the wrong words are marked and the line is shown; the third wrong try scores it 0 and moves on.
            game._Input.text = "I am good, thank you.";
            game.EndInput();
            Assert.Equal("I am <color=red>good,</color> thank you.", game._Input.text);
            Assert.Equal("I am fine, thank you.", game.RightAns.text);
            game._Input.text = "I am good";
            game.EndInput();
            Assert.Equal("2/4", game.Te.text);
            Assert.Equal(-1, game.element.listListeningScore[1]);
            game._Input.text = "I am good";
            game.EndInput();
            Assert.Equal(0, game.element.listListeningScore[1]);
            Assert.Equal("3/4", game.Te.text);
        }
    }
}
