// Stand-in for the PlayMaker runtime (HutongGames.PlayMaker): only the members the project's actions use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Keeps only the members the project's actions use, and actions run only when Enter or Update
    /// is called on an Fsm.
    /// </summary>
    public abstract class FsmStateAction
    {
        public Fsm Fsm;
        public GameObject Owner;
        public bool Finished { get; internal set; }
        public virtual void Reset() {}
        public virtual void Awake() {}
        public virtual void OnEnter() {}
        public virtual void OnUpdate() {}
        public virtual string ErrorCheck() => "";
        public void Finish() => Finished = true;
    }

    public class Fsm
    {
        FsmStateAction[] entered = {};
        public FsmVariables Variables = new FsmVariables();
        public GameObject Owner;
        public List<FsmEvent> SentEvents = new List<FsmEvent>();
        /// <summary>
        /// Both overloads only append the event to SentEvents and ignore the target, whereas in
        /// PlayMaker an event makes the Fsm take that transition.
        /// </summary>
        public void Event(FsmEvent e) => SentEvents.Add(e);
        public void Event(FsmEventTarget t, FsmEvent e) => SentEvents.Add(e);

        public void Enter(params FsmStateAction[] actions)
        {
            entered = actions;
            foreach (var a in actions)
            {
                a.Fsm = this;
                a.Owner = Owner;
                a.Finished = false;
                a.Awake();
            }
            foreach (var a in actions)
                a.OnEnter();
        }

        public void Update()
        {
            foreach (var a in entered)
                if (!a.Finished)
                    a.OnUpdate();
        }
    }

    public class FsmVariables
    {
        Dictionary<string, FsmObject> objects = new Dictionary<string, FsmObject>();
        public FsmObject GetFsmObject(string name) => objects.TryGetValue(name, out var o) ? o : objects[name] = new FsmObject { Name = name };
    }

    public class FsmEvent
    {
        public string Name;
        public FsmEvent(string name) { Name = name; }
        public static bool IsNullOrEmpty(FsmEvent e) => e == null || string.IsNullOrEmpty(e.Name);
    }

    public class FsmEventTarget {}
    public class FsmObject { public string Name; public UnityEngine.Object Value; }
    public class FsmBool { public bool Value; }
    public class FsmFloat { public float Value; }

    public class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) {} }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string text) {} }
    public enum UIHint { Variable }
    public class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) {} }
    public class RequiredFieldAttribute : Attribute {}
}
