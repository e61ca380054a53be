// Stand-in for Adventure Creator (AC), a third-party Unity asset that no registry serves: the Action base that
// src/AC's actions override, GlobalVariables, KickStarter's action-list manager, ActionList/ActionListAsset and
// Conversation options, written from their callers. src/AC holds the asset's enums, so these files are compiled
// with src/ (as Unity compiles the asset's scripts with the project's). An action list runs its actions in order on
// the frame loop: an action's Run returns how long to wait before it is asked again, 0 when it is done.
// The lessons' action lists are assets of the editor; here an asset is a JSON file of Resources (its actions, each
// named by its class and with its fields), made into an ActionListAsset by FromJson. Besides the project's own
// actions (src/AC), the lists use plain forms of the asset's general actions: ActionPause (Engine: Wait),
// ActionVarSet (Variable: Set), ActionVarCheck (Variable: Check, skipping to another action when it fails),
// ActionEvent (Object: Call event, a public method of a component of a named object with its arguments) and
// ActionConversation (Dialogue: Start conversation, its options shown as buttons, waiting for one to be clicked).
// A text of an action may hold [var:ID] tokens, replaced by the global variable's value when the action runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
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
        /// <summary>The index of the action that runs after this one (past the end: the list ends).</summary>
        public virtual int NextIndex(int index) => index + 1;
    }

    /// <summary>
    /// The game's global variables by id. As in the asset, a variable's whole-number value (an integer, or a boolean
    /// as 1 or 0) and its text are kept apart.
    /// </summary>
    public static class GlobalVariables
    {
        static readonly Dictionary<int, int> values = new Dictionary<int, int>();
        static readonly Dictionary<int, string> texts = new Dictionary<int, string>();
        public static bool GetBooleanValue(int id, bool synchronise = true) => GetIntegerValue(id) == 1;
        public static void SetBooleanValue(int id, bool value, bool synchronise = true) => values[id] = value ? 1 : 0;
        public static int GetIntegerValue(int id, bool synchronise = true) => values.TryGetValue(id, out var v) ? v : 0;
        public static void SetIntegerValue(int id, int value, bool synchronise = true) => values[id] = value;
        public static string GetStringValue(int id, bool synchronise = true, int languageNumber = 0) => texts.TryGetValue(id, out var v) ? v : "";
        public static void SetStringValue(int id, string value, bool synchronise = true) => texts[id] = value ?? "";

        /// <summary>The text with each [var:ID] replaced by that variable's text, or its number where it has none.</summary>
        internal static string ConvertTokens(string text) => text == null ? null : System.Text.RegularExpressions.Regex.Replace(text, @"\[var:(\d+)\]",
            m => { int id = int.Parse(m.Groups[1].Value); return texts.TryGetValue(id, out var t) ? t : GetIntegerValue(id).ToString(); });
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
        int run;
        public void Interact() => RunFromIndex(0);
        public void RunFromIndex(int index)
        {
            Kill();
            KickStarter.actionListManager.running.Add(this);
            routine = StartCoroutine(RunActions(index, run));
        }
        IEnumerator RunActions(int index, int thisRun)
        {
            for (int i = Mathf.Max(0, index); i >= 0 && i < actions.Count;)
            {
                var action = actions[i];
                if (action == null) { i++; continue; }
                float wait;
                while ((wait = action.Run()) > 0) yield return new WaitForSeconds(wait);
                if (run != thisRun) yield break;
                i = action.NextIndex(i);
            }
            routine = null;
            KickStarter.actionListManager.running.Remove(this);
        }
        public void Kill()
        {
            run++;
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

        /// <summary>For the host: the asset of a JSON file, {"actions": [{"type": CLASS, FIELD: VALUE, ...}, ...]}.</summary>
        public static ActionListAsset FromJson(string name, string json)
        {
            var asset = new ActionListAsset { name = name };
            foreach (JObject item in (JArray)JObject.Parse(json)["actions"])
            {
                var type = typeof(Action).Assembly.GetType("AC." + (string)item["type"], true);
                var action = (Action)Activator.CreateInstance(type);
                foreach (var property in item.Properties())
                {
                    if (property.Name == "type") continue;
                    var field = type.GetField(property.Name) ?? throw new MissingFieldException(type.Name, property.Name);
                    field.SetValue(action, property.Value.ToObject(field.FieldType));
                }
                asset.actions.Add(action);
            }
            return asset;
        }
    }

    /// <summary>Engine: Wait. Waits the given seconds.</summary>
    public class ActionPause : Action
    {
        public float timeToPause;
        public override float Run()
        {
            if (!isRunning && timeToPause > 0) { isRunning = true; return timeToPause; }
            isRunning = false;
            return 0;
        }
    }

    /// <summary>Variable: Set. Sets a global variable's integer, boolean or text (its [var:ID] tokens replaced).</summary>
    public class ActionVarSet : Action
    {
        public int variableID;
        public string varType = "Boolean";
        public int intValue;
        public bool boolValue;
        public string stringValue = "";
        public override float Run()
        {
            switch (varType)
            {
                case "Integer": GlobalVariables.SetIntegerValue(variableID, intValue); break;
                case "String": GlobalVariables.SetStringValue(variableID, GlobalVariables.ConvertTokens(stringValue)); break;
                default: GlobalVariables.SetBooleanValue(variableID, boolValue); break;
            }
            return 0;
        }
    }

    /// <summary>
    /// Variable: Check. Compares a global variable's whole-number value (a boolean as 1 or 0) with intValue: when it
    /// equals, the next action runs, else the action at skipAction (-1: the list ends).
    /// </summary>
    public class ActionVarCheck : Action
    {
        public int variableID;
        public int intValue;
        public int skipAction = -1;
        bool passed;
        public override float Run()
        {
            passed = GlobalVariables.GetIntegerValue(variableID) == intValue;
            return 0;
        }
        public override int NextIndex(int index) => passed ? index + 1 : skipAction;
    }

    /// <summary>
    /// Object: Call event. Calls the public method of that name on the component of the named object that has one,
    /// with the arguments given as texts ([var:ID] tokens replaced) in the types of its parameters; the parameters
    /// left out take their defaults.
    /// </summary>
    public class ActionEvent : Action
    {
        public string objectName = "";
        public string methodName = "";
        public string[] parameters = new string[0];
        public override float Run()
        {
            var target = GameObject.Find(objectName);
            if (target == null) { Debug.LogError("ActionEvent: no object " + objectName); return 0; }
            foreach (var component in target.GetComponents<Component>())
            {
                var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName &&
                    m.GetParameters().Length >= parameters.Length && m.GetParameters().Skip(parameters.Length).All(p => p.IsOptional));
                if (method == null) continue;
                var args = method.GetParameters().Select((p, i) => i < parameters.Length ? Convert(GlobalVariables.ConvertTokens(parameters[i]), p.ParameterType) : p.DefaultValue).ToArray();
                method.Invoke(component, args);
                return 0;
            }
            Debug.LogError("ActionEvent: no method " + methodName + " on " + objectName);
            return 0;
        }
        static object Convert(string text, Type type) => type == typeof(string) ? text
            : type.IsEnum ? Enum.Parse(type, text)
            : System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Dialogue: Start conversation. Shows the conversation of the named object and waits until one of its options is
    /// chosen; the option's index goes to the integer variable variableID (what each option's own list sets).
    /// </summary>
    public class ActionConversation : Action
    {
        public string objectName = "";
        public int variableID;
        Conversation conversation;
        public override float Run()
        {
            if (!isRunning)
            {
                conversation = GameObject.Find(objectName)?.GetComponent<Conversation>();
                if (conversation == null) { Debug.LogError("ActionConversation: no conversation " + objectName); return 0; }
                conversation.Show();
                isRunning = true;
                return defaultPauseTime;
            }
            if (conversation.chosen < 0) return defaultPauseTime;
            GlobalVariables.SetIntegerValue(variableID, conversation.chosen);
            isRunning = false;
            return 0;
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
        internal int chosen = -1;
        readonly List<GameObject> buttons = new List<GameObject>();

        /// <summary>
        /// Starts the conversation as its menu shows it: a button under it for each option that is on, named and
        /// labelled (Text) by the option's label, whose click chooses that option.
        /// </summary>
        internal void Show()
        {
            chosen = -1;
            gameObject.SetActive(true);
            for (int i = 0; i < options.Count; i++)
            {
                if (!options[i].isOn) continue;
                int slot = i;
                var button = new GameObject(options[i].label, typeof(RectTransform));
                button.transform.SetParent(transform, false);
                button.AddComponent<UnityEngine.UI.Image>();
                button.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => RunOption(slot));
                var text = new GameObject("Text", typeof(RectTransform));
                text.transform.SetParent(button.transform, false);
                text.AddComponent<UnityEngine.UI.Text>().text = options[i].label;
                buttons.Add(button);
            }
        }

        /// <summary>Chooses the option of that index (its button's click); the menu's buttons go.</summary>
        public void RunOption(int slot)
        {
            if (slot < 0 || slot >= options.Count) return;
            Debug.Log("Conversation: " + options[slot].label);
            chosen = slot;
            foreach (var button in buttons) Destroy(button);
            buttons.Clear();
        }
    }
}
