/*
 * Keeps a stack of cancel callbacks and runs the most recently pushed one when Escape is pressed.
 * Nothing runs while ignoreCallbacks is above zero or a screen fade is in progress. An entry stays
 * on the list after it runs, so a second press runs it again until RemoveCancelAction takes it
 * off.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Collections.Generic;

using ActionMethod = System.Action;

public class InputManager : SingletonBehaviour<InputManager>
{
    private struct CancelTuple
    {
        public ActionMethod action;
		public Component owner;

		public CancelTuple(ActionMethod _action, Component _owner)
		{
			action = _action;
			owner = _owner;
		}
    }

    private List<CancelTuple> cancelActions = new List<CancelTuple>();

    public void PushCancelAction(ActionMethod action, Component owner)
    {
		cancelActions.Add(new CancelTuple(action, owner));
    }

    /// <summary>
    /// Removes only the first entry that holds the same delegate; returning right after Remove
    /// avoids continuing a foreach over a modified list.
    /// </summary>
    public void RemoveCancelAction(ActionMethod action)
    {
        foreach(var e in cancelActions)
        {
            if(e.action == action)
            {
                cancelActions.Remove(e);
                return;
            }
        }
    }

    private const string ownerErrorInfoRootObj = "/UIManager/Canvas/ScreensContainer";
    private void DoCancelAction()
    {
        if(cancelActions.Count == 0)
            return;

        CancelTuple cancelInfo = cancelActions[cancelActions.Count - 1];

        // Unity's null check is also true for a destroyed owner, so such an entry is logged with
        // the names of the active screens and dropped instead of run.
        if(cancelInfo.owner != null)
        {
            cancelInfo.action();
            return;
        }

        string errmsg = string.Format("Owner object on a Cancel action is null. Action target: {0}.{1}\n", cancelInfo.action.Method.ReflectedType.ToString(), cancelInfo.action.Method.Name);
        errmsg += "Currently active UIs:";

        GameObject root = GameObject.Find(ownerErrorInfoRootObj);

        foreach(Transform child in root.transform)
        {
            errmsg += string.Format(" [{0}]", child.name);
        }

        Debug.LogWarning(errmsg);

        cancelActions.Remove(cancelInfo);
    }

    private int _ignoreCallbacks = 0;
    /// <summary>
    /// Works as a nesting counter; a negative value is logged and clamped to zero.
    /// </summary>
    public int ignoreCallbacks
    {
        get
        {
            return _ignoreCallbacks;
        }
        set
        {
            if (value < 0)
            {
                Debug.LogError("ignoreCallbacks < 0: " + _ignoreCallbacks);
                _ignoreCallbacks = 0;
            }
            else
            {
                _ignoreCallbacks = value;
            }
        }
    }

    void Update()
    {
        if (ignoreCallbacks > 0)
        {
            return;
        }

        if (ScreenTransitions.HasInstance && ScreenTransitions.Instance.isFading)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DoCancelAction();
        }
    }
}
