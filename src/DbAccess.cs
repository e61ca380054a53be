using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Reads and writes the tables of one SQLite file. Table and column names come from the code;
/// every value is bound as a parameter. A value handed over as an SQL text literal ('it''s') is
/// bound as the text it stands for (it's).
/// </summary>
public class DbAccess
{
    private SqliteConnection connection;

    public DbAccess(string path)
    {
        connection = new SqliteConnection("URI=file:" + path);
        connection.Open();
        Debug.Log("打开数据库：" + path);
    }

    /// <summary>
    /// The value that a caller's text stands for: the inside of a quoted SQL literal, or the text.
    /// </summary>
    public static string Unquote(string value)
    {
        if (value != null && value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            return value.Substring(1, value.Length - 2).Replace("''", "'");
        return value;
    }

    static string Name(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    SqliteCommand Command(string sql, IEnumerable<string> values)
    {
        SqliteCommand command = connection.CreateCommand();
        command.CommandText = sql;
        int i = 0;
        foreach (string value in values)
            command.Parameters.AddWithValue("@p" + i++, (object)Unquote(value) ?? System.DBNull.Value);
        return command;
    }

    static string Where(string[] cols) => string.Join(" AND ", cols.Select((c, i) => Name(c) + " = @p" + i));

    public SqliteDataReader ReadFullTable(string tableName)
    {
        return Command("SELECT * FROM " + Name(tableName), new string[0]).ExecuteReader();
    }

    /// <summary>
    /// The rows whose column holds the value.
    /// </summary>
    public SqliteDataReader Select(string tableName, string col, string value)
    {
        return Select(tableName, new[] { col }, new[] { value });
    }

    /// <summary>
    /// The rows whose columns hold the values, pair by pair.
    /// </summary>
    public SqliteDataReader Select(string tableName, string[] cols, string[] values)
    {
        return Command("SELECT * FROM " + Name(tableName) + " WHERE " + Where(cols), values).ExecuteReader();
    }

    public void CreateTable(string tableName, string[] colNames, string[] colTypes)
    {
        string columns = string.Join(", ", colNames.Select((c, i) => Name(c) + " " + colTypes[i]));
        Command("CREATE TABLE IF NOT EXISTS " + Name(tableName) + " (" + columns + ")", new string[0]).ExecuteNonQuery();
    }

    /// <summary>
    /// Adds a row with the values in the table's column order.
    /// </summary>
    public int InsertInto(string tableName, string[] values)
    {
        string marks = string.Join(", ", values.Select((v, i) => "@p" + i));
        return Command("INSERT INTO " + Name(tableName) + " VALUES (" + marks + ")", values).ExecuteNonQuery();
    }

    /// <summary>
    /// Sets the columns to the values in the rows whose key column holds the key.
    /// </summary>
    public int UpdateInto(string tableName, string[] cols, string[] colsValues, string selectKey, string selectValue)
    {
        string sets = string.Join(", ", cols.Select((c, i) => Name(c) + " = @p" + i));
        return Command("UPDATE " + Name(tableName) + " SET " + sets + " WHERE " + Name(selectKey) + " = @p" + cols.Length,
            colsValues.Concat(new[] { selectValue })).ExecuteNonQuery();
    }

    public void CloseSqlConnection()
    {
        if (connection != null)
        {
            connection.Close();
            connection.Dispose();
            connection = null;
        }
    }
}
