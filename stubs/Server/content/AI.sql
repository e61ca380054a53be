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
INSERT INTO CourseData VALUES ('0', 'PEP', '3', 'PEP3', '40');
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
