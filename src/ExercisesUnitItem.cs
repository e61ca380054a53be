/*
 * A list button for one exercise unit. Init stores the unit and an optional callback and shows the
 * unit name. A click makes that unit the ExercisesManager's current unit, then runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// 练习单元item
/// </summary>
public class ExercisesUnitItem : MonoBehaviour
{
    /// <summary>
    /// 回调
    /// </summary>
    private Action action;
    /// <summary>
    /// 单元
    /// </summary>
    private ExercisesUnit exercisesUnit;
    /// <summary>
    /// 显示文本
    /// </summary>
    private TextMeshProUGUI text;

    public void Init(ExercisesUnit pExercisesUnit, Action pAction = null)
    {
        this.exercisesUnit = pExercisesUnit;
        action = pAction;
        // The text component is looked up only once and reused when the item is initialized again.
        if (!text)
        {
            text = GetComponentInChildren<TextMeshProUGUI>();
        }
        text.text = exercisesUnit.name;
    }

    /// <summary>
    /// item按下时调用
    /// </summary>
    public void onButtonClicked()
    {
        Singleton<ExercisesManager>.Instance.ExercisesUnit = exercisesUnit;
        action?.Invoke();
        Debug.Log("切换单元 ：" + Singleton<ExercisesManager>.Instance.ExercisesUnit.id + " " + Singleton<ExercisesManager>.Instance.ExercisesUnit.name);
    }
}
