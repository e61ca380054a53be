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
INSERT INTO MasterParagraphList VALUES ('PEP3U1P01', '0', 'I have a cat.|The cat has a book.', '我有一只猫。|猫有一本书。');
INSERT INTO MasterParagraphList VALUES ('PEP3U2P01', '0', 'This is an apple.|I like apples.', '这是一个苹果。|我喜欢苹果。');
INSERT INTO MasterDialogueList VALUES ('PEP3U1DS01', 'Amy|Sam', '0_Hello, Sam._你好，萨姆。|1_Hi, Amy. I have a book._你好，埃米。我有一本书。');
INSERT INTO MasterDialogueList VALUES ('PEP3U2DS01', 'Amy|Sam', '0_Is it a cat?_它是猫吗？|1_Yes, it is._是的。');
INSERT INTO MasterWordList VALUES ('dog', 'dɒg', 'n. 狗', '', '', 'animals');
INSERT INTO MasterWordList VALUES ('egg', 'eg', 'n. 蛋', '', '', 'food');
INSERT INTO MasterWordList VALUES ('hello', 'həˈləʊ', 'int. 你好', '', '', 'greetings');
