-- Plain sample words of PEP 3's Unit 3 (issue 11): with the book's other five, the 30 practised words the review
-- (智能复习, Data.InitReview) needs.
INSERT INTO MasterWordList VALUES ('pen', 'pen', 'n. 钢笔', '', '', 'review');
INSERT INTO MasterWordList VALUES ('chair', 'tʃeə', 'n. 椅子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('ruler', 'ˈruːlə', 'n. 尺子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('bag', 'bæg', 'n. 书包', '', '', 'review');
INSERT INTO MasterWordList VALUES ('eraser', 'ɪˈreɪzə', 'n. 橡皮', '', '', 'review');
INSERT INTO MasterWordList VALUES ('crayon', 'ˈkreɪən', 'n. 蜡笔', '', '', 'review');
INSERT INTO MasterWordList VALUES ('green', 'griːn', 'adj. 绿色的', '', '', 'review');
INSERT INTO MasterWordList VALUES ('yellow', 'ˈjeləʊ', 'adj. 黄色的', '', '', 'review');
INSERT INTO MasterWordList VALUES ('black', 'blæk', 'adj. 黑色的', '', '', 'review');
INSERT INTO MasterWordList VALUES ('white', 'waɪt', 'adj. 白色的', '', '', 'review');
INSERT INTO MasterWordList VALUES ('orange', 'ˈɒrɪndʒ', 'n. 橙子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('brown', 'braʊn', 'adj. 棕色的', '', '', 'review');
INSERT INTO MasterWordList VALUES ('pig', 'pɪg', 'n. 猪', '', '', 'review');
INSERT INTO MasterWordList VALUES ('duck', 'dʌk', 'n. 鸭子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('bear', 'beə', 'n. 熊', '', '', 'review');
INSERT INTO MasterWordList VALUES ('bird', 'bɜːd', 'n. 鸟', '', '', 'review');
INSERT INTO MasterWordList VALUES ('monkey', 'ˈmʌŋki', 'n. 猴子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('panda', 'ˈpændə', 'n. 熊猫', '', '', 'review');
INSERT INTO MasterWordList VALUES ('rabbit', 'ˈræbɪt', 'n. 兔子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('tiger', 'ˈtaɪgə', 'n. 老虎', '', '', 'review');
INSERT INTO MasterWordList VALUES ('head', 'hed', 'n. 头', '', '', 'review');
INSERT INTO MasterWordList VALUES ('face', 'feɪs', 'n. 脸', '', '', 'review');
INSERT INTO MasterWordList VALUES ('nose', 'nəʊz', 'n. 鼻子', '', '', 'review');
INSERT INTO MasterWordList VALUES ('mouth', 'maʊθ', 'n. 嘴', '', '', 'review');
INSERT INTO MasterWordList VALUES ('eye', 'aɪ', 'n. 眼睛', '', '', 'review');
