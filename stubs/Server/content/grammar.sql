-- The grammar rows of AI.db (issue 13): the pages of the primary grammar lessons (MasterGrammarExplainList, by the
-- point's name and grade type 0), the explain lesson of the PEP grade-3 book's first unit (MsarerExplainList, by the
-- unit's name and the book's version_grade) and its quiz (MsarerChoiseProblemList). A plain sample.
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', '一般现在时的构成', '0', 'VI', 'PGM01-01-01_1.mp4', 'Wang', '', '', '2', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', '一般现在时的构成', '0', 'MC', 'He ___ to school every day.', '', 'A', '主语是第三人称单数，动词加 -s。', '3', 'goes', '', 'go', '', 'going', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('3', '一般现在时的构成', '0', 'MB', 'She ___ (like) apples.', '', 'likes', '主语是第三人称单数，like 加 -s。', '4', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('4', '一般现在时的构成', '0', 'ME', 'He go to school by bus.', '', 'He goes to school by bus.', 'go 改为 goes。', '5', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('5', '一般现在时的构成', '0', 'SF', 'Read it aloud:', '', '', '', '', 'She likes apples.', '', '60', '5', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', '一般现在时的用法', '0', 'MP', '他每天都读书。| He ___ books every ___.', '', 'reads|day', '', '2', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', '一般现在时的用法', '0', 'SS', 'He reads books every day.', '', '', '', '', 'He reads books every day.', '', '60', '2', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', 'Unit 1 Hello', 'PEP_3', 'VI', 'Unit1_1.mp4', '2', '', '', '', '', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', 'Unit 1 Hello', 'PEP_3', 'MC', 'This is ___ apple.', '', 'an', '3', 'a', '1', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('3', 'Unit 1 Hello', 'PEP_3', 'VI', 'Unit1_2.mp4', '', '', '', '', '', '', '', '', '');
-- The unit's quiz draws 20 questions (Data.CreateRunGERData), by the unit's name and the grade.
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 20)
INSERT INTO MsarerChoiseProblemList SELECT 'E' || i, 'Unit 1 Hello', '3', i || ' + 1 = ?', 'B', i || '', (i + 1) || '', (i + 2) || '', '', 'MC' FROM n;
