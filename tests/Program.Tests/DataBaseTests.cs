/*
 * Exercises OperatingDB's insert and update helpers and Data.FindMasterWord on a MasterWordList
 * table built by each test. Rows written either as quoted SQL literals or as raw values read back
 * alike, and lookups treat quote-laden text as a plain value. The database singleton outlives a
 * scene load that destroys scene objects.
 */
using DevelopEngine;
using Xunit;

namespace Program.Tests
{
    public class DataBaseTests : Scene
    {
        /// <summary>
        /// Six TEXT columns, in the order every insert array below follows: word, ipa, three
        /// senses, theme.
        /// </summary>
        static void CreateWordTable()
        {
            OperatingDB.Instance.CreateDataBase();
            OperatingDB.Instance.db.CreateTable("MasterWordList",
                new[] { "word", "ipa", "sense", "sensetwo", "sensethree", "theme" },
                new[] { "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT" });
        }

        [Fact]
        public void DataReadsBackTheWordsWritten()
        {
            CreateWordTable();
            // Written as CreatSQL writes: values already quoted as SQL literals.
            MonoSingleton<OperatingDB>.Instance.db.InsertInto("MasterWordList",
                new[] { "'don''t'", "'dəʊnt'", "'不要'", "''", "''", "'verbs'" });
            // Raw values with no quoting, unlike the row above; both must read back the same way.
            OperatingDB.Instance.db.InsertInto("MasterWordList", new[] { "apple", "ˈæpl", "苹果", "", "", "fruit" });

            var word = Data.FindMasterWord("don't");
            Assert.Equal("don't", word.word);
            // IPA and c1 come from the ipa and sense columns of the quoted row.
            Assert.Equal("dəʊnt", word.IPA);
            Assert.Equal("不要", word.c1);
            Assert.Equal("fruit", Data.FindMasterWord("apple").theme);
        }

        [Fact]
        public void ValuesAreBoundNotSpliced()
        {
            CreateWordTable();
            // The stored word itself contains quotes and an OR clause.
            OperatingDB.Instance.db.InsertInto("MasterWordList", new[] { "x' OR '1'='1", "", "", "", "", "" });
            OperatingDB.Instance.db.InsertInto("MasterWordList", new[] { "pear", "", "梨", "", "", "" });

            // A quote-and-OR lookup that matches no stored word finds nothing (word is null),
            // while the same kind of text stored as a word is found exactly.
            Assert.Null(Data.FindMasterWord("nothing' OR '1'='1").word);
            Assert.Equal("x' OR '1'='1", Data.FindMasterWord("x' OR '1'='1").word);

            // Value and key are given as quoted literals, matching how the quoted row was
            // inserted.
            OperatingDB.Instance.db.UpdateInto("MasterWordList", new[] { "theme" }, new[] { "'fruit'" }, "word", "'pear'");
            Assert.Equal("fruit", Data.FindMasterWord("pear").theme);
        }

        [Fact]
        public void TheDataBaseIsKeptAcrossSceneLoadsAndTheSceneIsNot()
        {
            // An object made in the current scene before the load.
            var sceneObject = Make<CircleMamager>("CircleMamager");
            CreateWordTable();
            var db = OperatingDB.Instance;
            UnityEngine.SceneManagement.SceneManager.LoadNow("PKLogin");
            // Unity's overloaded == makes a destroyed object equal null, so this shows the load
            // destroyed the scene object.
            Assert.True(sceneObject == null);
            // The same OperatingDB instance is returned after the load.
            Assert.True(OperatingDB.Instance == db);
            Assert.Equal("PKLogin", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
