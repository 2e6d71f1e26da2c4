/*
 * Starts an exercise through the interop service and turns its asynchronous answer into a
 * state-machine event. ExecuteInteropOperation subscribes a one-shot handler and calls
 * BeginExercise. The handler keeps the result, records the session start time on success, and
 * picks EventContinue or EventError as the pending event. While that error event is pending and
 * not yet marked fired, OnUpdate builds an error popup from the stored result into
 * StoreInteropResultsIn before calling the base update.
 */
using System;
using TellaDor.HUD;
using TellaDor.Services;
using TellaDor.Services.Interop;
using Services;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using HutongGames.PlayMaker;
using TellaDor.Session;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("SMK Interop")]
    public class BeginExerciseAction : InteropFsmStateAction
    {
        private readonly string logTag = typeof(BeginExerciseAction).ToString();
     
        [UIHint(UIHint.Variable)]
        public FsmEvent EventContinue;
        [UIHint(UIHint.Variable)]
        public FsmEvent EventError;

        [Tooltip("Variable with the result to view in the popup")]
        public FsmObject StoreInteropResultsIn;

        public override void OnUpdate()
        {
            if (nextEvent != null && !nextEventFired)
            {
                if (nextEvent == EventError)
                {
                    var popUpData = ScriptableObject.CreateInstance<PopUpData>();
                    popUpData.buttons = storedResult.HasToInterrupt ? 0 : 1;
                    popUpData.message = storedResult.Message;
                    popUpData.title = "Error";

                    StoreInteropResultsIn.Value = popUpData;
                }
            }
            base.OnUpdate();
        }

        public override void ExecuteInteropOperation()
        {
            Debug.Log(logTag + " Executing Interop Operation: BeginExerciseAction");

            InteropService.OnInteropResult += HandleOnInteropResult;
            InteropService.BeginExercise();
        }

        private void HandleOnInteropResult(IInterOpResult result)
        {
            // Unsubscribing first keeps later results raised by the service from re-entering this
            // action.
            InteropService.OnInteropResult -= HandleOnInteropResult;
            // Kept for OnUpdate, which reads Message and HasToInterrupt when building the popup.
            storedResult = result;

            if (result.Success)
            {
                Debug.Log(logTag + "Operation BeginExerciseAction successfull");
                Debug.Log(logTag + " Raise " + EventContinue.Name);

                // Local time on a 24-hour clock to the second, written only on success.
                ContextService.SetVariableValue<string>("SessionBeginTime", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}");

                nextEvent = EventContinue;
            }
            else
            {
                Debug.LogError(logTag + " Operation BeginExerciseAction fail");
                Debug.LogError(logTag + " Raise " + EventError.Name);

                nextEvent = EventError;
            }
        }
    }
}
