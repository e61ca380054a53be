// Stand-in for Adventure Creator (AC), a third-party Unity asset that no registry serves: the Action base that
// src/AC's actions override, GlobalVariables, KickStarter's action-list manager, ActionList/ActionListAsset and
// Conversation options, written from their callers. src/AC holds the asset's enums, so these files are compiled
// with src/ (as Unity compiles the asset's scripts with the project's). An action list runs its actions in order on
// the frame loop: an action's Run returns how long to wait before it is asked again, 0 when it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AC
{
    [Serializable]
    public abstract class Action : ScriptableObject
    {
        public bool isDisplayed;
        public ActionCategory category;
        public string title = "";
        public string description = "";
        public bool isRunning;
        public float defaultPauseTime = 0.1f;
        public virtual float Run() => 0;
    }

    /// <summary>The game's global variables by id, each keeping the value of the type last set.</summary>
    public static class GlobalVariables
    {
        static readonly Dictionary<int, object> values = new Dictionary<int, object>();
        public static bool GetBooleanValue(int id, bool synchronise = true) => values.TryGetValue(id, out var v) && v is bool b && b;
        public static void SetBooleanValue(int id, bool value, bool synchronise = true) => values[id] = value;
        public static int GetIntegerValue(int id, bool synchronise = true) => values.TryGetValue(id, out var v) && v is int i ? i : 0;
        public static void SetIntegerValue(int id, int value, bool synchronise = true) => values[id] = value;
        public static string GetStringValue(int id, bool synchronise = true, int languageNumber = 0) => values.TryGetValue(id, out var v) && v is string s ? s : "";
        public static void SetStringValue(int id, string value, bool synchronise = true) => values[id] = value ?? "";
    }

    public class ActionListManager
    {
        internal readonly List<ActionList> running = new List<ActionList>();
        public void KillAllLists() { foreach (var list in running.ToList()) list.Kill(); }
    }

    public static class KickStarter
    {
        public static ActionListManager actionListManager { get; } = new ActionListManager();
    }

    public class ActionList : MonoBehaviour
    {
        public List<Action> actions = new List<Action>();
        Coroutine routine;
        public void Interact() => RunFromIndex(0);
        public void RunFromIndex(int index)
        {
            Kill();
            KickStarter.actionListManager.running.Add(this);
            routine = StartCoroutine(RunActions(index));
        }
        IEnumerator RunActions(int index)
        {
            for (int i = Mathf.Max(0, index); i < actions.Count; i++)
            {
                var action = actions[i];
                if (action == null) continue;
                float wait;
                while ((wait = action.Run()) > 0) yield return new WaitForSeconds(wait);
            }
            routine = null;
            KickStarter.actionListManager.running.Remove(this);
        }
        public void Kill()
        {
            if (routine != null) StopCoroutine(routine);
            routine = null;
            foreach (var a in actions) if (a != null) a.isRunning = false;
            KickStarter.actionListManager.running.Remove(this);
        }
    }

    /// <summary>A list of actions kept as an asset; it runs on an object of its own.</summary>
    public class ActionListAsset : ScriptableObject
    {
        public List<Action> actions = new List<Action>();
        ActionList runner;
        public void Interact() => RunFromIndex(0);
        public void RunFromIndex(int index)
        {
            if (runner == null)
            {
                runner = new GameObject("ActionList: " + name).AddComponent<ActionList>();
                DontDestroyOnLoad(runner.gameObject);
            }
            runner.actions = actions;
            runner.RunFromIndex(index);
        }
    }

    [Serializable]
    public class ButtonDialog
    {
        public int ID;
        public string label = "";
        public bool isOn = true;
        public ButtonDialog(int id) { ID = id; }
    }

    public class Conversation : MonoBehaviour
    {
        public List<ButtonDialog> options = new List<ButtonDialog>();
    }
}
