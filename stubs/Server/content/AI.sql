-- The app's content database, AI.db, as its queries read it (Data.cs and the book pages), its columns in the order
-- that CreatSQL writes them. The build makes the file from this text; the rows are a plain sample.
CREATE TABLE MasterWordList (word TEXT, ipa TEXT, sense TEXT, sensetwo TEXT, sensethree TEXT, theme TEXT);
CREATE TABLE MasterParagraphList (id TEXT, gradeType TEXT, sentences TEXT, chinese TEXT);
CREATE TABLE MasterDialogueList (id TEXT, speakers TEXT, lines TEXT);
CREATE TABLE CourseData (gradeType TEXT, version TEXT, grades TEXT, name TEXT, time TEXT);
CREATE TABLE BookTimeData (bookname TEXT, time TEXT);
CREATE TABLE MsarerChoiseProblemList (id TEXT, type TEXT, grade TEXT, question TEXT, answer TEXT, A TEXT, B TEXT, C TEXT, D TEXT, types TEXT);
CREATE TABLE MsarerGrammarChoiseProblemList (ID TEXT, TYPE TEXT, QUESTION TEXT, ANSWER TEXT, A TEXT, B TEXT, C TEXT, D TEXT, TAG TEXT, gradetype TEXT, analysis TEXT);
CREATE TABLE MsarerExplainList (page TEXT, type TEXT, content TEXT, P TEXT, A TEXT, AP TEXT, B TEXT, BP TEXT, C TEXT, CP TEXT, D TEXT, DP TEXT, unitname TEXT, bookname TEXT);
CREATE TABLE MasterGrammarExplainList (page TEXT, type TEXT, content TEXT, P TEXT, A TEXT, AP TEXT, B TEXT, BP TEXT, C TEXT, CP TEXT, D TEXT, DP TEXT, tag TEXT, answer TEXT, analysis TEXT, teacher TEXT, gradetype TEXT);
INSERT INTO MasterWordList VALUES ('apple', 'ˈæpl', 'n. 苹果', '', '', 'food');
INSERT INTO MasterWordList VALUES ('book', 'bʊk', 'n. 书', '', '', 'school');
INSERT INTO MasterWordList VALUES ('cat', 'kæt', 'n. 猫', '', '', 'animals');
INSERT INTO MasterWordList VALUES ('dog', 'dɒg', 'n. 狗', '', '', 'animals');
INSERT INTO MasterWordList VALUES ('egg', 'eg', 'n. 蛋', '', '', 'food');
INSERT INTO CourseData VALUES ('0', 'PEP', '3', 'PEP3', '40');
-- The passage and the dialogue of book SCHOOL_PEP_5, unit 1 (their audio is in the book package packages/school_pep_5).
INSERT INTO CourseData VALUES ('0', 'PEP', '5', 'PEP5', '40');
INSERT INTO MasterParagraphList VALUES ('PEP5U1P01', '0', 'I get up at six o''clock.|Then I eat breakfast with my mom.|\pWe walk to school together.', '我六点起床。|然后我和妈妈一起吃早饭。|我们一起走路去学校。');
INSERT INTO MasterDialogueList VALUES ('PEP5U1D01', 'Amy|Tom', '0_Hello Tom, how are you?_你好汤姆，你好吗？|1_I am fine, thank you._我很好，谢谢。|0_Let us go to school._我们去上学吧。|1_OK, let us go._好的，我们走吧。');
-- The dialogue of book BBC_BBC_1 (course BBC, in books/CourseData.json), unit 1; its audio (four-digit numbering) is in packages/bbc_bbc_1.
INSERT INTO MasterDialogueList VALUES ('BBC1U1D0001', 'Anna|Ben', '0_Good morning, Ben._早上好，本。|1_Good morning, Anna._早上好，安娜。');
INSERT INTO MasterParagraphList VALUES ('PEP3U2P01', '0', 'This is an apple.|I like apples.', '这是一个苹果。|我喜欢苹果。');
INSERT INTO MasterDialogueList VALUES ('PEP3U1DS01', 'Amy|Sam', '0_Hello, Sam._你好，萨姆。|1_Hi, Amy. I have a book._你好，埃米。我有一本书。');
INSERT INTO MasterDialogueList VALUES ('PEP3U2DS01', 'Amy|Sam', '0_Is it a cat?_它是猫吗？|1_Yes, it is._是的。');
INSERT INTO MasterWordList VALUES ('hello', 'həˈləʊ', 'int. 你好', '', '', 'greetings');
INSERT INTO MasterParagraphList VALUES ('PEP3U1P01', '0', 'This is my book.|I like apples.', '这是我的书。|我喜欢苹果。');
INSERT INTO MasterDialogueList VALUES ('PEP3U1D01', 'Amy|John', '0_Hello!_你好！|1_Hi, Amy._嗨，艾米。');
INSERT INTO MasterParagraphList VALUES ('PEP9A01', '1', 'We went to the park.|It was fun.', '我们去了公园。|很好玩。');
INSERT INTO MasterDialogueList VALUES ('PEP9A02', 'Tom|Lily', '0_Where is it?_它在哪儿？|1_On the desk._在书桌上。');
CREATE TABLE basicModule_book_word_version (version TEXT, word_id TEXT, unit INTEGER);
INSERT INTO basicModule_book_word_version VALUES ('PEP3', 'desk', 10);
INSERT INTO basicModule_book_word_version VALUES ('PEP3', 'cat', 2);
INSERT INTO basicModule_book_word_version VALUES ('PEP3', 'apple', 1);
INSERT INTO basicModule_book_word_version VALUES ('PEP3', 'book', 1);
INSERT INTO basicModule_book_word_version VALUES ('PEP3', 'apple', 1);
INSERT INTO basicModule_book_word_version VALUES ('FLTRP3', 'dog', 1);
CREATE TABLE checker_versionname (gradeType TEXT, version TEXT, name TEXT, grade INTEGER, time INTEGER);
CREATE TABLE checker_allcourse (course_grade TEXT, course_type TEXT, course_name TEXT, bookname TEXT, ima TEXT);
CREATE TABLE checker_book_word_version (version TEXT, unit_id TEXT, word_id TEXT);
CREATE TABLE checker_book_dialogue_version (version TEXT, unit_id TEXT, dialogue_id TEXT);
CREATE TABLE checker_book_paragraph_version (version TEXT, unit_id TEXT, paragraph_id TEXT);
INSERT INTO checker_versionname VALUES ('1', 'PEP', '人教版', 3, 40);
INSERT INTO checker_allcourse VALUES ('PEP', '1', 'PEP-3-1', 'PEP 三年级上册', '');
INSERT INTO checker_book_word_version VALUES ('PEP-3-1', '1', 'apple');
INSERT INTO checker_book_word_version VALUES ('PEP-3-1', '1', 'book');
INSERT INTO checker_book_word_version VALUES ('PEP-3-1', '2', 'cat');
