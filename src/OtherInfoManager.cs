/*
 * Keeps exercise books in a list created on the first add, holding at most one per baseId; lookups
 * return null when none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class OtherInfoManager : Singleton<OtherInfoManager>
{
    List<ExercisesBook> exercisesBooks = null;




    /// <summary>
    /// 通过技术词id简析词库
    /// </summary>
    /// <param name="baseId"></param>
    /// <returns></returns>
    public ExercisesBook GetExercisesBook(int baseId)
    {
        ExercisesBook exercisesBook = null;
        // Before the first add the list is null, so every lookup returns null.
        if (exercisesBooks != null)
        {
            exercisesBook = exercisesBooks.Find((book) => book.baseId == baseId);
        }
        return exercisesBook;
    }

    public void AddExercisesBook(ExercisesBook exercisesBook)
    {
        // A book whose baseId is already stored is dropped, so the first one added stays.
        if (GetExercisesBook(exercisesBook.baseId) == null)
        {
            if (exercisesBooks == null)
            {
                exercisesBooks = new List<ExercisesBook>();
            }
            exercisesBooks.Add(exercisesBook);
        }
    }
}
