/*
 * Ends the current exercise through the interop service, sending the exercise result held in the
 * ExerciseResult object variable, and turns the asynchronous answer into EventContinue or
 * EventError. The one-shot handler stores the result. While the error event is pending and not yet
 * marked fired, OnUpdate writes an error popup built from that result into storeInteropResultsIn
 * before the base update runs.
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
    public class EndExerciseAction : InteropFsmStateAction
    {
        private readonly string logTag = typeof(EndExerciseAction).ToString();
     
        [UIHint(UIHint.Variable)]
        public FsmEvent EventContinue;
        
        [UIHint(UIHint.Variable)]
        public FsmEvent EventError;

        [Tooltip("Variable with the result to view in the popup")]
        public FsmObject storeInteropResultsIn;

        public FsmObject ExerciseResult;
        
        public override void OnUpdate()
        {
            if (nextEvent != null && !nextEventFired)
            {
                if (nextEvent == EventError)
                {
                    var popUpData = ScriptableObject.CreateInstance<PopUpData>();
                    // The popup's button count follows the result: 0 when HasToInterrupt is set,
                    // otherwise 1.
                    popUpData.buttons = storedResult.HasToInterrupt ? 0 : 1;
                    popUpData.message = storedResult.Message;
                    popUpData.title = "Error";

                    storeInteropResultsIn.Value = popUpData;
                }
            }
            base.OnUpdate();
        }

        public override void ExecuteInteropOperation()
        {
            Debug.Log(logTag + " Executing Interop Operation: EndExerciseAction");

            InteropService.OnInteropResult += HandleOnInteropResult;
            // The as cast yields null when the variable holds no IExerciseResult, so the call then
            // carries no result.
            InteropService.EndExercise(ExerciseResult.Value as IExerciseResult);
        }

        private void HandleOnInteropResult(IInterOpResult result)
        {
            // Removing the handler before anything else means a later result from the service
            // cannot change nextEvent again.
            InteropService.OnInteropResult -= HandleOnInteropResult;
            storedResult = result;
            
            if (result.Success)
            {
                Debug.Log(logTag + " Operation EndExerciseAction successfull");
                Debug.Log(logTag + " Raise " + EventContinue.Name);

                nextEvent = EventContinue;
            }
            else
            {
                Debug.LogError(logTag + " Operation EndExerciseAction fail");
                Debug.LogError(logTag + " Raise " + EventError.Name);

                nextEvent = EventError;
            }
        }
    }
}
