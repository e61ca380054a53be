-- The app's content database, AI.db, as its queries read it (Data.cs and the book pages). The build makes the file
-- from this text; the rows are a plain sample.
CREATE TABLE MasterWordList (word TEXT, ipa TEXT, sense TEXT, sensetwo TEXT, sensethree TEXT, theme TEXT);
CREATE TABLE MasterParagraphList (id TEXT, gradeType TEXT, sentences TEXT, chinese TEXT);
CREATE TABLE MasterDialogueList (id TEXT, speakers TEXT, lines TEXT);
CREATE TABLE CourseData (gradeType TEXT, version TEXT, grades TEXT, name TEXT, bookname TEXT, time TEXT);
CREATE TABLE BookTimeData (bookname TEXT, time TEXT);
CREATE TABLE MsarerChoiseProblemList (id TEXT, type TEXT, grade TEXT, question TEXT, answer TEXT, A TEXT, B TEXT, C TEXT, D TEXT, types TEXT);
CREATE TABLE MsarerGrammarChoiseProblemList (ID TEXT, TYPE TEXT, QUESTION TEXT, ANSWER TEXT, A TEXT, B TEXT, C TEXT, D TEXT, TAG TEXT, gradetype TEXT, analysis TEXT);
CREATE TABLE MsarerExplainList (page TEXT, unitname TEXT, bookname TEXT, type TEXT, content TEXT, P TEXT, A TEXT, AP TEXT, B TEXT, BP TEXT, C TEXT, CP TEXT, D TEXT, DP TEXT);
CREATE TABLE MasterGrammarExplainList (page TEXT, tag TEXT, gradetype TEXT, type TEXT, content TEXT, teacher TEXT, answer TEXT, analysis TEXT, P TEXT, A TEXT, AP TEXT, B TEXT, BP TEXT, C TEXT, CP TEXT, D TEXT, DP TEXT);
INSERT INTO MasterWordList VALUES ('apple', 'ˈæpl', 'n. 苹果', '', '', 'food');
INSERT INTO MasterWordList VALUES ('book', 'bʊk', 'n. 书', '', '', 'school');
INSERT INTO MasterWordList VALUES ('cat', 'kæt', 'n. 猫', '', '', 'animals');
INSERT INTO MasterWordList VALUES ('red', 'red', 'adj. 红色的', '', '', 'colours');
INSERT INTO MasterWordList VALUES ('blue', 'bluː', 'adj. 蓝色的', '', '', 'colours');
INSERT INTO MasterWordList VALUES ('name', 'neɪm', 'n. 名字', '', '', 'people');
INSERT INTO MasterWordList VALUES ('nice', 'naɪs', 'adj. 令人愉快的', '', '', 'people');
INSERT INTO MasterWordList VALUES ('meet', 'miːt', 'v. 遇见', '', '', 'people');
INSERT INTO MasterDialogueList VALUES ('pep3d101', 'Mike|Sarah', '0_Hello! I''m Mike._你好！我是迈克。|1_Hi, I''m Sarah._嗨，我是萨拉。');
INSERT INTO MasterDialogueList VALUES ('pep3d201', 'Mike|Sarah', '0_I see red._我看见红色。|1_I see blue._我看见蓝色。');
INSERT INTO MasterDialogueList VALUES ('rj7d0101', 'Gina|Jenny', '0_What''s your name?_你叫什么名字？|1_My name''s Jenny. Nice to meet you!_我叫珍妮。很高兴见到你！');
INSERT INTO MasterParagraphList VALUES ('pep3p101', '0', 'I have an apple.|I have a book.', '我有一个苹果。|我有一本书。');
INSERT INTO MasterParagraphList VALUES ('rj7p0101', '1', 'My name is Gina.|Nice to meet you.', '我叫吉娜。|很高兴见到你。');
INSERT INTO CourseData VALUES ('0', 'PEP', '3', '人教版', '人教版三年级上册', '2020-09-01');
INSERT INTO CourseData VALUES ('1', 'RJ', '7', '人教新目标', '人教新目标七年级上册', '2020-09-01');
INSERT INTO CourseData VALUES ('3', 'NCV', '1', '新概念英语', '新概念英语第一册', '2020-09-01');
INSERT INTO CourseData VALUES ('3', 'FENG', '1', '名师课堂', '名师课堂', '2020-09-01');
