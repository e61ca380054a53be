-- The app's content database, AI.db, as its queries read it (Data.cs and the book pages). The build makes the file
-- from this text; the rows are a plain sample.
CREATE TABLE MasterWordList (word TEXT, ipa TEXT, sense TEXT, sensetwo TEXT, sensethree TEXT, theme TEXT);
CREATE TABLE MasterParagraphList (id TEXT, gradeType TEXT, sentences TEXT, chinese TEXT);
CREATE TABLE MasterDialogueList (id TEXT, speakers TEXT, lines TEXT);
CREATE TABLE CourseData (gradeType TEXT, version TEXT, grades TEXT, name TEXT, time TEXT);
CREATE TABLE BookTimeData (bookname TEXT, time TEXT);
CREATE TABLE MsarerChoiseProblemList (id TEXT, type TEXT, grade TEXT, question TEXT, answer TEXT, A TEXT, B TEXT, C TEXT, D TEXT, types TEXT);
CREATE TABLE MsarerGrammarChoiseProblemList (ID TEXT, TYPE TEXT, QUESTION TEXT, ANSWER TEXT, A TEXT, B TEXT, C TEXT, D TEXT, TAG TEXT, gradetype TEXT, analysis TEXT);
CREATE TABLE MsarerExplainList (page TEXT, unitname TEXT, bookname TEXT, type TEXT, content TEXT, P TEXT, A TEXT, AP TEXT, B TEXT, BP TEXT, C TEXT, CP TEXT, D TEXT, DP TEXT);
CREATE TABLE MasterGrammarExplainList (page TEXT, tag TEXT, gradetype TEXT, type TEXT, content TEXT, teacher TEXT, answer TEXT, analysis TEXT, P TEXT, A TEXT, AP TEXT, B TEXT, BP TEXT, C TEXT, CP TEXT, D TEXT, DP TEXT);
INSERT INTO MasterWordList VALUES ('apple', 'ˈæpl', 'n. 苹果', '', '', 'food');
INSERT INTO MasterWordList VALUES ('book', 'bʊk', 'n. 书', '', '', 'school');
INSERT INTO MasterWordList VALUES ('cat', 'kæt', 'n. 猫', '', '', 'animals');
INSERT INTO CourseData VALUES ('0', 'PEP', '3', 'PEP3', '40');
-- The passage and the dialogue of book SCHOOL_PEP_5, unit 1 (their audio is in the book package packages/school_pep_5).
INSERT INTO CourseData VALUES ('0', 'PEP', '5', 'PEP5', '40');
INSERT INTO MasterParagraphList VALUES ('PEP5U1P01', '0', 'I get up at six o''clock.|Then I eat breakfast with my mom.|\pWe walk to school together.', '我六点起床。|然后我和妈妈一起吃早饭。|我们一起走路去学校。');
INSERT INTO MasterDialogueList VALUES ('PEP5U1D01', 'Amy|Tom', '0_Hello Tom, how are you?_你好汤姆，你好吗？|1_I am fine, thank you._我很好，谢谢。|0_Let us go to school._我们去上学吧。|1_OK, let us go._好的，我们走吧。');
-- The dialogue of book BBC_BBC_1 (course BBC), unit 1; its audio (four-digit numbering) is in packages/bbc_bbc_1.
INSERT INTO CourseData VALUES ('0', 'BBC', '1', 'BBC1', '40');
INSERT INTO MasterDialogueList VALUES ('BBC1U1D0001', 'Anna|Ben', '0_Good morning, Ben._早上好，本。|1_Good morning, Anna._早上好，安娜。');
