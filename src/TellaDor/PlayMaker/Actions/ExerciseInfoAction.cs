/*
 * Requests the exercise definition from the interop host and routes the state machine to
 * confirmation, configuration or an error path. The one-shot handler reads the
 * ExerciseInfoResponse payload and sets the teaching-plan flag and the context's ExerciseType. For
 * a free exercise it copies the host's settings into the context; for a teaching plan it loads a
 * training-manager template and fills the context from it. When the template has parameters with
 * several values and the exercise is not scheduled, the choice is left to the configuration state.
 * OnUpdate does its own work before the base update: it turns error events into a popup and, for
 * teaching plans, publishes screen data built from the loaded template.
 */
using System;
using System.Linq;
using Configuration;
using Db;
using HUD;
using HutongGames.PlayMaker;
using ModestTree;
using TellaDor.Configuration;
using TellaDor.HUD;
using TellaDor.Services;
using TellaDor.Services.Interop;
using TellaDor.Services.TrainingManager;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("SMK Interop")]
    public class ExerciseInfoAction : InteropFsmStateAction
    {
        [Inject]
        private ITrainingManagerGlobalService TrainingManagerService;
        
        /// <summary>
        /// A failed result whose ReturnCode equals this value raises eventDownloadTMError instead
        /// of eventError; editable per action.
        /// </summary>
        public int DownloadTMErrorCode = 502;

        private readonly string logTag = typeof(ExerciseInfoAction).ToString();

        [UIHint(UIHint.Variable)]
        public FsmEvent eventSendToConfirmation;
        [UIHint(UIHint.Variable)] 
        public FsmEvent eventSendToConfiguration;
        [UIHint(UIHint.Variable)]
        public FsmEvent eventError;
        [UIHint(UIHint.Variable)]
        public FsmEvent eventDownloadTMError;

        public FsmObject ExerciseMultivalueResponse;
        /// <summary>
        /// Payload of the last successful result; OnUpdate also reads it to name the TMFilePath in
        /// its error popup.
        /// </summary>
        private ExerciseInfoResponse _exerciseInfoResponse;
    
        public FsmBool IsTeachingPlan;
        /// <summary>
        /// True when any template parameter offers more than one value. It decides between
        /// configuration and confirmation, and whether OnUpdate publishes the screen data.
        /// </summary>
        private bool multivalueParams;
    
        [Tooltip("Variable with the result to view in the popup")]
        public FsmObject storeInteropResultsIn;

        /// <summary>
        /// Kept so OnUpdate can show its Message; the template-loading catch overwrites that
        /// message with the exception's.
        /// </summary>
        private Services.Interop.IInterOpResult lastInteropResult;
        private FreePracticeScreenData fpsd;
        private IExerciseTemplate template;
        
        public override void ExecuteInteropOperation()
        {
            Debug.Log(logTag + " Executing Interop Operation: ExerciseInfoAction");

            InteropService.OnInteropResult += HandleOnInteropResult;
            InteropService.ExerciseInfoRequest();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Fresh screen data for each entry to the state, filled in OnUpdate once a
            // teaching-plan template is loaded.
            fpsd = ScriptableObject.CreateInstance<FreePracticeScreenData>();
        }

        public override void OnUpdate()
        {
            if (nextEvent != null && !nextEventFired)
            {
                if (nextEvent == eventError || nextEvent == eventDownloadTMError)
                {
                    var popUpData = ScriptableObject.CreateInstance<PopUpData>();
                    popUpData.title = "Error";
                    // A missing result falls back to a generic message.
                    popUpData.message = lastInteropResult != null ? lastInteropResult.Message : "Unknown error";
                    // Looks the variable up by name in this FSM's own variables and writes the
                    // popup there.
                    Fsm.Variables.GetFsmObject(storeInteropResultsIn.Name).Value = popUpData;
                }
                else if (IsTeachingPlan.Value)
                {
                    try
                    {
                        // Runs on each update while the event is pending and not marked fired,
                        // rebuilding the configuration from the loaded template every time.
                        IExerciseConfiguration exerciseConfiguration = new ExerciseConfiguration(template);
                        fpsd.ExerciseConfiguration = exerciseConfiguration;
                        // Published only for templates with multi-value parameters, which is the
                        // case routed to eventSendToConfiguration unless the exercise is
                        // scheduled.
                        if (multivalueParams) ExerciseMultivalueResponse.Value = fpsd;
                    }
                    catch (Exception e)
                    {
                        PopUpData popUpData = ScriptableObject.CreateInstance<PopUpData>();
                        popUpData.title = "Error";
                        popUpData.message = "Could not find TMFilePath: " + _exerciseInfoResponse.TMFilePath;
                        Fsm.Variables.GetFsmObject(storeInteropResultsIn.Name).Value = popUpData;
                        Debug.LogError(logTag + " Operation ExerciseInfoAction fail");
                        Debug.LogError(logTag + " Info: " + e.Message);
                        // Replaces the pending event with eventError, with the popup already
                        // stored.
                        nextEvent = eventError;
                    }
                }
            }
            base.OnUpdate();
        }


        private void HandleOnInteropResult(Services.Interop.IInterOpResult result)
        {
            InteropService.OnInteropResult -= HandleOnInteropResult;
            lastInteropResult = result;
            
            // Precondition: every result reaching this handler is an ExerciseInfoInteropResult;
            // the cast runs before Success is checked and throws otherwise.
            ExerciseInfoInteropResult exerciseInfoInteropResult = (ExerciseInfoInteropResult)result;
            if (result.Success)
            {
                Debug.Log(logTag + " Operation ExerciseInfoAction successfull");
                _exerciseInfoResponse = exerciseInfoInteropResult.PayLoad as ExerciseInfoResponse;
                // ExerciseType "1" marks a teaching plan; any other value is a free exercise. The
                // flag is also stored in the context under ExerciseType, which
                // CalculateRatingAction reads to decide whether to rate.
                IsTeachingPlan.Value = _exerciseInfoResponse.ExerciseType.Equals("1");
                ContextService.SetVariableValue("ExerciseType", IsTeachingPlan.Value);

                if (!IsTeachingPlan.Value)
                {
                    if (ObjectUtil.IsNotNull(_exerciseInfoResponse.ExerciseConfig))
                    {
                        // Free exercise: the host's settings are copied as they are, with no
                        // template involved.
                        FillScheduledValues(_exerciseInfoResponse.ExerciseConfig);
                        nextEvent = eventSendToConfirmation;
                    }
                    else
                    {
                        Debug.LogError(logTag + " Operation ExerciseInfoAction fail");
                        Debug.LogError(logTag + " Info: " + "ExerciseConfig null");
                        nextEvent = eventError;
                    }
                }
                else
                {
                    if (ObjectUtil.IsNotNull(_exerciseInfoResponse.ExerciseConfig) &&
                        !ObjectUtil.IsNull(_exerciseInfoResponse.TMFilePath) &&
                        !_exerciseInfoResponse.TMFilePath.IsEmpty())
                    {
                        try
                        {
                            template = TrainingManagerService.LoadExercise(_exerciseInfoResponse.TMFilePath);
                            // A single parameter with three candidate values is enough to make
                            // this true.
                            multivalueParams = template.Parameters.Any(x => x.values.Length > 1);
                                
                            // Scheduled ("1") exercises, and templates with no choices, get their
                            // values at once and go to confirmation; otherwise the user chooses in
                            // the configuration state.
                            if (!ObjectUtil.IsNull(_exerciseInfoResponse.ScheduledExercise) && _exerciseInfoResponse.ScheduledExercise.Equals("1")
                                || !multivalueParams)
                            {
                                FillValuesFromTrainingManagerExercise(_exerciseInfoResponse.ExerciseConfig, template);
                                nextEvent = eventSendToConfirmation;
                            }
                            else nextEvent = eventSendToConfiguration;
                        }
                        catch (Exception e)
                        {
                            // The exception message replaces the result's message so the OnUpdate
                            // popup shows it.
                            lastInteropResult.Message = e.Message;
                            Debug.LogError(logTag + e.Message);
                            nextEvent = eventError;
                        }
                    }
                    else
                    {
                        Debug.LogError(logTag + " Operation ExerciseInfoAction fail");
                        Debug.LogError(logTag + " Info: " + "ExerciseConfig or TMFilePath null");
                        nextEvent = eventError;
                    }
                }
            }
            else
            {
                // A matching return code on a failure skips the generic error path.
                if (result.ReturnCode == DownloadTMErrorCode)
                {
                    Debug.LogError($"{logTag} Return code == DownloadTMErrorCode [ {DownloadTMErrorCode} ]");
                    Debug.LogError(logTag + " Raise " + eventDownloadTMError.Name);
                    nextEvent = eventDownloadTMError;
                    return;
                }
                Debug.LogError(logTag + " Operation ExerciseInfoAction fail");
                Debug.LogError(logTag + " Raise " + eventError.Name);
                nextEvent = eventError;
            }
        }

        private void FillScheduledValues(System.Collections.Generic.Dictionary<string, string> exerciseConfig)
        {
            // Every key/value pair becomes a context variable of the same name, holding the string
            // value.
            foreach (var value in exerciseConfig)
                ContextService.SetVariableValue(value.Key, value.Value);
        }

        /// <summary>
        /// Only template parameters are written; config keys with no matching parameter are
        /// ignored.
        /// </summary>
        private void FillValuesFromTrainingManagerExercise(System.Collections.Generic.Dictionary<string, string> exerciseConfig, IExerciseTemplate exerciseTemplate)
        {
            // A parameter missing from the host's config takes its first value in the template.
            foreach (var parameter in exerciseTemplate.Parameters)
                ContextService.SetVariableValue(parameter.name,
                    exerciseConfig.TryGetValue(parameter.name, out var value) ? value : parameter.values[0]);
        }
    }
}
