/*
 * Produces a login response locally. It builds free-practice screen data configured from the
 * template of the first product exercise, stores it in LoginResponse, and sets SuccessEvent as the
 * next event. It does this without calling the interop service or waiting for any result.
 */
using TellaDor.Configuration;
using TellaDor.HUD;
using TellaDor.Screens;
using TellaDor.Services;
using TellaDor.Services.Interop;
using HutongGames.PlayMaker;
using TellaDorExamenHabilitacion;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("SMK Interop")]
    public class EditorLoginAction : InteropFsmStateAction
    {
        private readonly string logTag = StringUtils.RemoveNamespaceFromClassName(typeof(EditorLoginAction).ToString());

        public FsmEvent SuccessEvent;
        public FsmObject LoginResponse;

        public override void ExecuteInteropOperation()
        {
            Debug.Log(logTag + " Executing Interop Operation: LoginAction");

            var freePracticeScreenData = ScriptableObject.CreateInstance<FreePracticeScreenData>();

            // Only the first product exercise is used; any others play no part here.
            IExerciseTemplate exerciseTemplate = Configuration.ExerciseTemplatesDB[Configuration.ProductExercises[0]];
            IExerciseConfiguration exerciseConfiguration = new ExerciseConfiguration(exerciseTemplate);
            freePracticeScreenData.ExerciseConfiguration = exerciseConfiguration;

            LoginResponse.Value = freePracticeScreenData;
            
            nextEvent = SuccessEvent;
        }

    }
}
