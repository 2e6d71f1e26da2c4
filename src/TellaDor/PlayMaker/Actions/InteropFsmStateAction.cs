/*
 * A subclass implements ExecuteInteropOperation and sets nextEvent, either right away or later
 * from a result. The base clears its per-entry state on each entry and sends nextEvent on the
 * first update after it is set.
 */
using HutongGames.PlayMaker;
using TellaDor.Configuration;
using TellaDor.Services;
using TellaDor.Services.Interop;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    /// Base of the interop actions: runs the operation on entry and sends the event it picked once.
    public abstract class InteropFsmStateAction : FsmStateAction
    {
        [Inject] protected IInteropService InteropService;
        [Inject] protected IContextService ContextService;
        [Inject] protected IConfiguration Configuration;

        protected FsmEvent nextEvent;
        protected bool nextEventFired;
        protected IInterOpResult storedResult;

        public abstract void ExecuteInteropOperation();

        public override void OnEnter()
        {
            // These are cleared before the operation runs so that an event left from an earlier
            // entry cannot fire again.
            nextEvent = null;
            nextEventFired = false;
            storedResult = null;
            ExecuteInteropOperation();
        }

        public override void OnUpdate()
        {
            // Until nextEvent is set, updates do nothing, and once it has been sent nextEventFired
            // stops any repeat.
            if (nextEvent == null || nextEventFired)
                return;
            nextEventFired = true;
            Fsm.Event(nextEvent);
        }
    }
}
