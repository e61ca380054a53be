using System;
using System.Collections;

/// <summary>
/// Keeps the number of essay markings the user has left, as SingsoundEngineManager keeps the
/// speech evaluations left: the count is read from the server under the essay category, which also
/// takes one off when a marking has been used.
/// </summary>
public class SingsoundEssayEvaluteManager : SingsoundEngineManager
{
    public const string Category = "essay";

    /// <summary>
    /// Asks the server for the count left: on the first load only reads it, afterwards also reports
    /// one marking used. The action runs in any case, with the count unchanged when the request
    /// fails.
    /// </summary>
    public IEnumerator LoadEngineCount(bool isInit, Action action)
    {
        return SetEngineCount(Category, isInit ? "0" : "1", action);
    }
}
