/*
 * Moves UI selection among this object's children from the keyboard. Tab and Shift+Tab step
 * forward and back. Right and Left do the same, then pass the newly selected object's InputField
 * to GameModule.uiUtility. FindSelectableInChilds finds each step by wrapping around the child
 * list and skipping children without an interactable Selectable. Up and Down only move and show
 * the optional prefab marker at the current selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DiaInputNavigator : MonoBehaviour {
    public GameObject prefab;
    [HideInInspector] public EventSystem _system;
    /// <summary>
    /// Uses the assigned _system when set and falls back to the scene's current EventSystem; Update
    /// does nothing if neither exists.
    /// </summary>
    public EventSystem Sys { get { return _system != null ? (_system) : EventSystem.current; } }

    void Update () {
        if (!Sys)
            return;

        var parent = transform;
        bool lastInHorizontal = false;
        bool onlyLeft = false;
        bool tab = false;
        bool isShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        if (Input.GetKeyDown(KeyCode.Tab) && !tab) {
            tab = true;

            // Holding either Shift key reverses the search, so Shift+Tab walks to the previous
            // sibling.
            var next = FindSelectableInChilds(parent.gameObject, Sys.currentSelectedGameObject, isShift ? -1 : 1, 0);
            if (next != Sys.currentSelectedGameObject) {
                Sys.SetSelectedGameObject(next);
            }
        } else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.LeftArrow) && !onlyLeft) {
            onlyLeft = false;

            if (Constants.HorizontalLayoutGroups.Contains(parent.gameObject.GetType()))
                return;

            lastInHorizontal = false;
            var next = FindSelectableInChilds(parent.gameObject, Sys.currentSelectedGameObject, Input.GetKeyDown(KeyCode.LeftArrow) ? -1 : 1, 0);

            // The search returns current when it has come back around to it; Left then reselects
            // it anyway, while Right stops here without selecting or notifying.
            if (next == Sys.currentSelectedGameObject) {
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                    onlyLeft = true;
                else
                    return;
            }
            Sys.SetSelectedGameObject(next);
            GameModule.uiUtility.OnInputSelect(next.GetComponent<InputField>());
        }


        if (prefab) {
            if ((Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))) {
                // On the frame Up or Down goes down, the marker jumps to the selected object's
                // position, or stays put if nothing is selected; it stays visible only while one
                // of those keys is held.
                var repoint = prefab.transform.position;
                if (EventSystem.current.currentSelectedGameObject != null)
                    repoint = EventSystem.current.currentSelectedGameObject.transform.position;
                prefab.transform.position = repoint;
            }
            prefab.SetActive(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow));
        }
    }


    GameObject LastChild(GameObject parent) {
        int childCount = parent.transform.childCount;
        if (childCount == 0)
            return null;

        return parent.transform.GetChild(childCount - 1).gameObject;
    }

    bool IsSelectable(GameObject gameObject) {
        return gameObject.GetComponent<Selectable>() && gameObject.GetComponent<Selectable>().interactable;
    }

    GameObject FindSelectableInChilds(GameObject parent, GameObject current, int direction, int wrapCount) {
        int childCount = parent.transform.childCount;
        // current, when set, must be a child of parent, since only its sibling index is used.
        int currentId = current != null ? current.transform.GetSiblingIndex() : (direction > 0 ? -1 : childCount);

        // Steps one sibling and wraps at both ends: with 4 children, index 3 plus 1 becomes 0, and
        // index 0 minus 1 becomes 3.
        int nextId = currentId + direction;
        if (nextId > childCount - 1)
            nextId = 0;
        if (nextId < 0)
            nextId = childCount - 1;

        var child = parent.transform.GetChild(nextId).gameObject;

        int tempWrapCount = wrapCount + 1;
        // Bounds the recursion: at most three candidates are checked, after which parent itself is
        // returned in place of a child.
        if (tempWrapCount > 3) return parent;//Only prevent a infinite loop
        return IsSelectable(child) ? child : FindSelectableInChilds(parent, child, direction, tempWrapCount);
    }
}
