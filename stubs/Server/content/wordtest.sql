-- The grammar test of the GER grade-3 book's first unit (issue 11): the word test's choice questions (type 6) that
-- Data.CreateRunGERData draws, 20 of them, by the unit's name and the grade. A plain sample.
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 20)
INSERT INTO MsarerChoiseProblemList SELECT 'G' || i, 'GER3Unit1', '3', 'I ___ ' || i || ' apples.', 'A', 'have', 'has', 'having', '', 'MC' FROM n;
