// Runs the ExerciseFlow jobs once and prints what came back: login → exercise info → begin → rating → end →
// exit compare, with the training-manager file the example ships, plus the error cases that show popups.
using System;
using System.Collections.Generic;
using System.IO;
using HutongGames.PlayMaker;
using TellaDor.HUD;
using TellaDor.PlayMaker.Actions;
using TellaDor.Services;
using TellaDor.Services.Interop;
using TellaDor.Session;

/// <summary>
/// Every step runs against one Scene and its context in a fixed order: begin follows login and
/// exercise info, end follows begin, and each loop's second pass relies on the state its first pass
/// left, as the labels "already running" and "none running" assume.
/// </summary>
public static class ExerciseFlowJobs
{
    public static void Run()
    {
        var scene = new Scene();
        var context = scene.Resolve<IContextService>();

        // After the step, LoginResponse.Value is cast straight to FreePracticeScreenData, so any
        // other stored object throws InvalidCastException here.
        var login = new EditorLoginAction { SuccessEvent = new FsmEvent("SuccessEvent"), LoginResponse = new FsmObject { Name = "login" } };
        var fsm = Step(scene, login);
        var screen = (FreePracticeScreenData)login.LoginResponse.Value;
        // ReferenceEquals is true only when the login result holds the very template object stored
        // under "A" in the scene configuration, not an equal copy.
        Console.WriteLine($"EditorLoginAction: {Scene.Sent(fsm)}; LoginResponse configuration keeps template \"A\": " +
                          $"{ReferenceEquals(screen.ExerciseConfiguration.Template, scene.Configuration.ExerciseTemplatesDB["A"])}");

        var tmFile = Path.Combine(AppContext.BaseDirectory, "TrainingManager", "exercise.json");
        // The first pass names a file with ".missing" appended and prints the popup the step left
        // behind. The second names the shipped file and prints the values the step wrote to
        // context instead.
        foreach (var path in new[] { tmFile + ".missing", tmFile })
        {
            // The response is replaced before each step, so both passes see the same type,
            // scheduling and one extra setting, Weather=RAIN, and differ only in the file path.
            scene.Interop.Response = new ExerciseInfoResponse
            {
                ExerciseType = "1", TMFilePath = path, ScheduledExercise = "1",
                ExerciseConfig = new Dictionary<string, string> { ["Weather"] = "RAIN" }
            };
            fsm = Step(scene, ExerciseInfo());
            var stored = path == tmFile
                ? $"context ExerciseType={context.GetVariableValue<bool>("ExerciseType")} Weather={context.GetVariableValue<string>("Weather")} " +
                  $"Daytime={context.GetVariableValue<string>("Daytime")} Traffic={context.GetVariableValue<string>("Traffic")}"
                : Popup(fsm.Variables.GetFsmObject("popup").Value);
            Console.WriteLine($"ExerciseInfoAction (teaching plan, scheduled, {Path.GetFileName(path)}): {Scene.Sent(fsm)}; {stored}");
        }

        for (var i = 0; i < 2; i++)
        {
            // A new action on each pass keeps the second pass's popup apart from the first's.
            var begin = new BeginExerciseAction
            {
                EventContinue = new FsmEvent("EventContinue"), EventError = new FsmEvent("EventError"),
                StoreInteropResultsIn = new FsmObject { Name = "popup" }
            };
            fsm = Step(scene, begin);
            Console.WriteLine($"BeginExerciseAction ({(i == 0 ? "none running" : "already running")}): {Scene.Sent(fsm)}; " +
                              (i == 0 ? $"context SessionBeginTime={context.GetVariableValue<string>("SessionBeginTime")}" : Popup(begin.StoreInteropResultsIn.Value)));
        }

        var result = UnityEngine.ScriptableObject.CreateInstance<ExerciseResult>();
        // Achieved takes strings: three "1" goals and one "0" give the 3 of 4 in the label.
        result.Goals = new List<ExerciseGoal> { new() { Achieved = "1" }, new() { Achieved = "1" }, new() { Achieved = "1" }, new() { Achieved = "0" } };
        result.StartingPoints = 100;
        result.EndPoints = -20;
        // The same variable is later handed to each EndExerciseAction, so the host receives this
        // object carrying the mark CalculateRatingAction set on it.
        var resultVariable = new FsmObject { Name = "result", Value = result };
        fsm = Step(scene, new CalculateRatingAction { ExerciseResult = resultVariable });
        Console.WriteLine($"CalculateRatingAction (ExerciseType true, goals 3 of 4, points 100 → -20): ExerciseCalification {result.ExerciseCalification}");

        for (var i = 0; i < 2; i++)
        {
            var end = new EndExerciseAction
            {
                EventContinue = new FsmEvent("EventContinue"), EventError = new FsmEvent("EventError"),
                storeInteropResultsIn = new FsmObject { Name = "popup" }, ExerciseResult = resultVariable
            };
            fsm = Step(scene, end);
            Console.WriteLine($"EndExerciseAction ({(i == 0 ? "running" : "none running")}): {Scene.Sent(fsm)}; " +
                              (i == 0 ? $"host kept the result, mark {((ExerciseResult)scene.Interop.LastResult).ExerciseCalification}" : Popup(end.storeInteropResultsIn.Value)));
        }

        fsm = Step(scene, new CancelExerciseAction { EventContinue = new FsmEvent("EventContinue") });
        Console.WriteLine($"CancelExerciseAction (none running, host fails): {Scene.Sent(fsm)}");

        var exit = UnityEngine.ScriptableObject.CreateInstance<ExerciseResultConfiguration>();
        exit.ExerciseExitCause = ExecutionExitCause.EXERCISE_DONE;
        var compare = new ExecutionExitCompareAction
        {
            ExerciseExitCauseResult = new FsmObject { Name = "exit", Value = exit }, ExitCause = ExecutionExitCause.EXERCISE_DONE,
            Equal = new FsmEvent("Equal"), Different = new FsmEvent("Different")
        };
        fsm = Step(scene, compare);
        // The events are cleared only after the step, so the step itself could still send Equal or
        // Different. ErrorCheck then runs with both events missing, and its return value is
        // printed.
        compare.Equal = compare.Different = null;
        Console.WriteLine($"ExecutionExitCompareAction (EXERCISE_DONE vs EXERCISE_DONE): {Scene.Sent(fsm)}; ErrorCheck without events: {compare.ErrorCheck()}");
    }

    private static ExerciseInfoAction ExerciseInfo() => new ExerciseInfoAction
    {
        eventSendToConfirmation = new FsmEvent("eventSendToConfirmation"), eventSendToConfiguration = new FsmEvent("eventSendToConfiguration"),
        eventError = new FsmEvent("eventError"), eventDownloadTMError = new FsmEvent("eventDownloadTMError"),
        ExerciseMultivalueResponse = new FsmObject { Name = "multivalue" }, IsTeachingPlan = new FsmBool(),
        storeInteropResultsIn = new FsmObject { Name = "popup" }
    };

    /// <summary>
    /// Enters the action with no owner and updates once. Nothing is cleared in between, so events
    /// sent on entry and during the update both stay on the returned fsm.
    /// </summary>
    private static Fsm Step(Scene scene, FsmStateAction action)
    {
        var fsm = scene.Enter(null, action);
        fsm.Update();
        return fsm;
    }

    /// <summary>
    /// Anything other than a PopUpData, null included, prints as "no popup".
    /// </summary>
    private static string Popup(UnityEngine.Object value) =>
        value is PopUpData p ? $"popup title \"{p.title}\" message \"{p.message}\" buttons {p.buttons}" : "no popup";
}
