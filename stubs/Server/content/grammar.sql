-- The grammar rows of AI.db: the pages of the grammar lessons (MasterGrammarExplainList, by the point's
-- name and grade type: 0 primary, 1 junior), the grammar course's books (GER, the course page's 小学 and 初中: rows of
-- CourseData, grade type 3 the courses), the explain lesson of its primary book's first unit (MsarerExplainList, by the
-- unit's name and the book's version_grade) and its quiz (MsarerChoiseProblemList). A plain sample.
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', '一般现在时的构成', '0', 'VI', 'PGM01-01-01_1.mp4', 'Wang', '', '', '2', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', '一般现在时的构成', '0', 'MC', 'He ___ to school every day.', '', 'A', '主语是第三人称单数，动词加 -s。', '3', 'goes', '', 'go', '', 'going', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('3', '一般现在时的构成', '0', 'MB', 'She ___ (like) apples.', '', 'likes', '主语是第三人称单数，like 加 -s。', '4', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('4', '一般现在时的构成', '0', 'ME', 'He go to school by bus.', '', 'He goes to school by bus.', 'go 改为 goes。', '5', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('5', '一般现在时的构成', '0', 'SF', 'Read it aloud:', '', '', '', '', 'She likes apples.', '', '60', '5', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', '一般现在时的用法', '0', 'MP', '他每天都读书。| He ___ books every ___.', '', 'reads|day', '', '2', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', '一般现在时的用法', '0', 'SS', 'He reads books every day.', '', '', '', '', 'He reads books every day.', '', '60', '2', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', '现在完成时的构成', '1', 'VI', 'GM01-01-01_1.mp4', 'Li', '', '', '2', '', '', '', '', '', '', '', '');
INSERT INTO MasterGrammarExplainList (page, tag, gradetype, type, content, teacher, answer, analysis, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', '现在完成时的构成', '1', 'SC', 'Say the sentence in the present perfect:', '', '', '', '', 'I have already finished my homework.', '', 'I finish it.', '1', '', '', '', '');
INSERT INTO CourseData VALUES ('3', 'GER', '3', '语法课程', '语法课程 小学', '2020-09-01');
INSERT INTO CourseData VALUES ('3', 'GER', '7', '语法课程', '语法课程 初中', '2020-09-01');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', 'GER3Unit1', 'GER_3', 'VI', 'Unit1_1.mp4', '2', '', '', '', '', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', 'GER3Unit1', 'GER_3', 'MC', 'This is ___ apple.', '', 'an', '3', 'a', '1', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('3', 'GER3Unit1', 'GER_3', 'VI', 'Unit1_2.mp4', '', '', '', '', '', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('1', 'GER7Unit1', 'GER_7', 'VI', 'Unit1_1.mp4', '2', '', '', '', '', '', '', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('2', 'GER7Unit1', 'GER_7', 'MC', 'I ___ already finished my homework.', '', 'have', '3', 'has', '1', 'had', '1', '', '');
INSERT INTO MsarerExplainList (page, unitname, bookname, type, content, P, A, AP, B, BP, C, CP, D, DP) VALUES ('3', 'GER7Unit1', 'GER_7', 'VI', 'Unit1_2.mp4', '', '', '', '', '', '', '', '', '');
-- Each unit's quiz draws 20 questions (Data.CreateRunGERData), by the unit's name and the grade.
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 20)
INSERT INTO MsarerChoiseProblemList SELECT 'E' || i, 'GER3Unit1', '3', i || ' + 1 = ?', 'B', i || '', (i + 1) || '', (i + 2) || '', '', 'MC' FROM n;
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 20)
INSERT INTO MsarerChoiseProblemList SELECT 'J' || i, 'GER7Unit1', '7', 'I have lived here for ' || (i + 1) || ' ___.', 'B', 'year', 'years', 'yeares', '', 'MC' FROM n;
