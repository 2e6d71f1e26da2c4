/*
 * Ends the current exercise through the interop service without sending any exercise result, then
 * continues the state machine whatever the outcome.
 */
using Domain2;
using HutongGames.PlayMaker;
using TellaDor.HUD;
using TellaDor.Services;
using TellaDor.Services.Interop;
using TellaDor.Session;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("SMK Interop")]
    public class CancelExerciseAction : InteropFsmStateAction
    {
        private readonly string logTag = typeof(EndExerciseAction).ToString();

        [UIHint(UIHint.Variable)]
        public FsmEvent EventContinue;
        public FsmObject ExerciseResult;

        public override void ExecuteInteropOperation()
        {
            Debug.Log(logTag + " Executing Interop Operation: EndExerciseAction");

            // The handler unsubscribes on the first result, and a success or a failure both lead to
            // EventContinue.
            InteropService.OnInteropResult += HandleOnInteropResult;
            ExerciseResult = null;
            // Passing null ends the exercise with no result to report, unlike EndExerciseAction,
            // which sends the FSM's ExerciseResult.
            InteropService.EndExercise(null);
        }

        private void HandleOnInteropResult(IInterOpResult result)
        {
            // Unsubscribes so only the first result after this call sets nextEvent.
            InteropService.OnInteropResult -= HandleOnInteropResult;
            nextEvent = EventContinue;
        }
    }
}
