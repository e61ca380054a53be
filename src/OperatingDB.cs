using System.IO;
using DevelopEngine;
using UnityEngine;

/// <summary>
/// The app's SQLite database, persistentDataPath/AI.db, which the loading page downloads.
/// </summary>
public class OperatingDB : MonoSingleton<OperatingDB>
{
    public const string DataBaseName = "AI.db";

    /// <summary>
    /// The open database; null until CreateDataBase.
    /// </summary>
    public DbAccess db;

    /// <summary>
    /// Opens the database file, closing one opened before.
    /// </summary>
    public void CreateDataBase()
    {
        db?.CloseSqlConnection();
        db = new DbAccess(Path.Combine(Application.persistentDataPath, DataBaseName));
    }
}
