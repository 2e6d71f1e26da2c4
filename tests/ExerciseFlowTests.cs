/*
 * Exercises the PlayMaker actions of the exercise flow: editor login, exercise info, begin, end,
 * cancel, rating and exit-cause comparison. Each test enters one action in a fresh Scene, steps
 * the returned Fsm with Update, and then asserts which event was sent and what reached the context
 * service, the interop host or the popup object. Info is the shared setup for the exercise-info
 * tests. It stages an interop response only when a type is given, wires named events and objects
 * into the action, and runs one update before returning the Fsm, the scene and the action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HutongGames.PlayMaker;
using TellaDor.HUD;
using TellaDor.PlayMaker.Actions;
using TellaDor.Services;
using TellaDor.Services.Interop;
using TellaDor.Session;
using Xunit;
using SO = UnityEngine.ScriptableObject;

public class ExerciseFlowTests
{
    /// <summary>
    /// Teaching-plan template copied beside the test binaries;
    /// ExerciseInfoLoadsTeachingPlanTemplate depends on its parameter list being Weather, Daytime,
    /// Traffic in that order.
    /// </summary>
    static readonly string Tm = Path.Combine(AppContext.BaseDirectory, "TrainingManager", "exercise.json");
    static FsmEvent E(string n) => new FsmEvent(n);
    /// <summary>
    /// The Name set here is the key later passed to f.Variables.GetFsmObject, so naming the popup
    /// target "p" lets the failure tests read the popup back.
    /// </summary>
    static FsmObject O(string n) => new FsmObject { Name = n };

    static (Fsm, Scene, ExerciseInfoAction) Info(string type, Dictionary<string, string> cfg, string file = null, string sched = null)
    {
        var s = new Scene();
        // A null type leaves the interop response unset, which is how the "No exercise info"
        // failure row is produced.
        if (type != null)
            s.Interop.Response = new ExerciseInfoResponse { ExerciseType = type, ExerciseConfig = cfg, TMFilePath = file, ScheduledExercise = sched };
        var a = new ExerciseInfoAction
        {
            eventSendToConfirmation = E("Confirm"), eventSendToConfiguration = E("Configure"), eventError = E("Error"),
            eventDownloadTMError = E("DownloadTM"), ExerciseMultivalueResponse = O("m"), IsTeachingPlan = new FsmBool(), storeInteropResultsIn = O("p")
        };
        var f = s.Enter(null, a);
        // Results are read only after this Update; the login test shows that Enter alone sends no
        // event.
        f.Update();
        return (f, s, a);
    }

    [Fact]
    public void EditorLoginBuildsFreePracticeDataFromFirstExercise()
    {
        var s = new Scene();
        var a = new EditorLoginAction { SuccessEvent = E("Ok"), LoginResponse = O("r") };
        var f = s.Enter(null, a);
        Assert.Empty(f.SentEvents);
        f.Update();
        Assert.Equal("Ok", Scene.Sent(f));
        // The free-practice data must hold the very template instance stored under "A" in the
        // configuration database, not an equal copy.
        Assert.Same(s.Configuration.ExerciseTemplatesDB["A"], ((FreePracticeScreenData)a.LoginResponse.Value).ExerciseConfiguration.Template);
    }

    [Fact]
    public void ExerciseInfoStoresConfigOfNonTeachingPlan()
    {
        var (f, s, _) = Info("0", new() { ["X"] = "v" });
        var c = s.Resolve<IContextService>();
        Assert.Equal("Confirm", Scene.Sent(f));
        Assert.Equal("v", c.GetVariableValue<string>("X"));
        // Type "0" is a non-teaching plan, so the ExerciseType flag in context must read false.
        Assert.False(c.GetVariableValue<bool>("ExerciseType"));
    }

    [Theory]
    [InlineData("1", "Confirm")]
    [InlineData("0", "Configure")]
    public void ExerciseInfoLoadsTeachingPlanTemplate(string sched, string ev)
    {
        // With sched "1" the test expects Confirm, with Weather RAIN taken from the config and
        // Daytime DAY from the template. With "0" it expects Configure and no context values. In
        // both cases the multivalue response lists all three template parameters in file order.
        var (f, s, a) = Info("1", new() { ["Weather"] = "RAIN" }, Tm, sched);
        var c = s.Resolve<IContextService>();
        Assert.Equal(ev, Scene.Sent(f));
        Assert.True(c.GetVariableValue<bool>("ExerciseType"));
        var conf = sched == "1";
        Assert.Equal(conf ? "RAIN" : null, c.GetVariableValue<string>("Weather"));
        Assert.Equal(conf ? "DAY" : null, c.GetVariableValue<string>("Daytime"));
        Assert.Equal(new[] { "Weather", "Daytime", "Traffic" },
            ((FreePracticeScreenData)a.ExerciseMultivalueResponse.Value).ExerciseConfiguration.Template.Parameters.Select(p => p.name));
    }

    [Fact]
    public void ExerciseInfoWithSingleValuesConfirms()
    {
        var t = Path.GetTempFileName();
        // The only parameter has a single value, so even with an empty config map the test expects
        // Confirm and "a" written to context.
        File.WriteAllText(t, "{\"parameters\":[{\"name\":\"Y\",\"values\":[\"a\"]}]}");
        var (f, s, _) = Info("1", new(), t);
        // Deleted only after Info returns, because Info has already run the Update that reads the
        // template.
        File.Delete(t);
        Assert.Equal("Confirm", Scene.Sent(f));
        Assert.Equal("a", s.Resolve<IContextService>().GetVariableValue<string>("Y"));
    }

    /// <summary>
    /// The rows cover a non-teaching type with null config, a teaching type with an empty path, a
    /// file with unparsable content, a path that does not exist, and no interop response at all.
    /// Only the nonexistent path sends DownloadTM instead of Error. Every row expects a popup
    /// titled Error whose message contains the fragment.
    /// </summary>
    [Theory]
    [InlineData("0", false, null, "Error", "OK")]
    [InlineData("1", true, "", "Error", "OK")]
    [InlineData("1", true, "bad", "Error", "invalid start")]
    [InlineData("1", true, "missing", "DownloadTM", "not downloaded")]
    [InlineData(null, true, null, "Error", "No exercise info")]
    public void ExerciseInfoFailuresShowErrorPopup(string type, bool cfg, string file, string ev, string msg)
    {
        // "bad" and "missing" are markers: one becomes a temp file containing "x", the other a
        // path derived from Tm that is never created.
        if (file == "bad")
            File.WriteAllText(file = Path.GetTempFileName(), "x");
        if (file == "missing")
            file = Tm + ".missing";
        var (f, _, _) = Info(type, cfg ? new() : null, file);
        if (msg == "invalid start")
            File.Delete(file);
        // The popup is read from the object named "p", the same one bound to storeInteropResultsIn
        // in Info.
        var p = (PopUpData)f.Variables.GetFsmObject("p").Value;
        Assert.Equal(ev, Scene.Sent(f));
        Assert.Equal("Error", p.title);
        Assert.Contains(msg, p.message);
    }

    [Fact]
    public void BeginExerciseStoresBeginTime()
    {
        var s = new Scene();
        var f = s.Enter(null, new BeginExerciseAction { EventContinue = E("Go"), EventError = E("Err"), StoreInteropResultsIn = O("p") });
        f.Update();
        Assert.Equal("Go", Scene.Sent(f));
        Assert.True(s.Interop.ExerciseRunning);
        // The begin time must parse in exactly the yyyy-MM-dd HH:mm:ss format and lie at most five
        // seconds in the past; the lower bound of 0 also rejects a future time.
        var t = DateTime.ParseExact(s.Resolve<IContextService>().GetVariableValue<string>("SessionBeginTime"), "yyyy-MM-dd HH:mm:ss", null);
        Assert.InRange((DateTime.Now - t).TotalSeconds, 0, 5);
    }

    [Fact]
    public void EndExerciseSendsResult()
    {
        var s = new Scene();
        // Ending requires a running exercise, so the flag is set first; the result passed in must
        // then appear unchanged as the host's LastResult.
        s.Interop.ExerciseRunning = true;
        var r = SO.CreateInstance<ExerciseResult>();
        var f = s.Enter(null, new EndExerciseAction { EventContinue = E("Go"), EventError = E("Err"), storeInteropResultsIn = O("p"), ExerciseResult = new FsmObject { Value = r } });
        f.Update();
        Assert.Equal("Go", Scene.Sent(f));
        Assert.Same(r, s.Interop.LastResult);
    }

    [Theory]
    [InlineData(false, false, 1)]
    [InlineData(false, true, 0)]
    [InlineData(true, false, 1)]
    [InlineData(true, true, 0)]
    public void BeginAndEndFailuresShowPopup(bool end, bool interrupt, int buttons)
    {
        var s = new Scene();
        // The running flag is set to the opposite of what the chosen action needs, so Begin and
        // End both fail here.
        s.Interop.ExerciseRunning = !end;
        s.Interop.InterruptOnFailure = interrupt;
        var p = O("p");
        var f = s.Enter(null, end
            ? new EndExerciseAction { EventContinue = E("Go"), EventError = E("Err"), storeInteropResultsIn = p, ExerciseResult = O("r") }
            : new BeginExerciseAction { EventContinue = E("Go"), EventError = E("Err"), StoreInteropResultsIn = p });
        f.Update();
        var d = (PopUpData)p.Value;
        Assert.Equal("Err", Scene.Sent(f));
        // With InterruptOnFailure the popup carries 0 buttons, otherwise 1; no row may leave a
        // SessionBeginTime behind.
        Assert.Equal((buttons, "Error", end ? "No exercise is running" : "An exercise is already running"), (d.buttons, d.title, d.message));
        Assert.Null(s.Resolve<IContextService>().GetVariableValue<string>("SessionBeginTime"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CancelExerciseContinuesOnSuccessAndFailure(bool running)
    {
        var s = new Scene();
        s.Interop.ExerciseRunning = running;
        s.Interop.LastResult = SO.CreateInstance<ExerciseResult>();
        // Cancel must send Go whether or not an exercise was running.
        var f = s.Enter(null, new CancelExerciseAction { EventContinue = E("Go") });
        f.Update();
        Assert.Equal("Go", Scene.Sent(f));
        Assert.False(s.Interop.ExerciseRunning);
        // LastResult is cleared only when an exercise was running.
        Assert.Equal(running, s.Interop.LastResult == null);
        // The OnInteropResult handler field is not public, so it is read by reflection; it must be
        // null after cancelling.
        Assert.Null(typeof(Hosts.InteropHost).GetField("OnInteropResult", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.Interop));
    }

    /// <summary>
    /// Teaching with 3 of 4 goals achieved and points going from 100 to -20 gives 1. Teaching with
    /// 1 of 4 and zero points gives 0. Non-teaching with the first row's numbers gives -1. An empty
    /// goal list gives -1.
    /// </summary>
    [Theory]
    [InlineData(true, 3, 100, -20, 1)]
    [InlineData(true, 1, 0, 0, 0)]
    [InlineData(false, 3, 100, -20, -1)]
    [InlineData(true, -1, 0, 0, -1)]
    public void CalculateRatingMarksResult(bool teaching, int achieved, float start, float end, int mark)
    {
        var s = new Scene();
        s.Resolve<IContextService>().SetVariableValue("ExerciseType", teaching);
        var r = SO.CreateInstance<ExerciseResult>();
        // A negative count yields an empty goal list. Otherwise four goals are built with the
        // first `achieved` marked "1"; for example, 3 gives 1,1,1,0.
        r.Goals = achieved < 0 ? new() : Enumerable.Range(0, 4).Select(i => new ExerciseGoal { Achieved = i < achieved ? "1" : "0" }).ToList();
        r.StartingPoints = start;
        r.EndPoints = end;
        var a = new CalculateRatingAction { ExerciseResult = new FsmObject { Value = r } };
        s.Enter(null, a);
        // The rating must be finished by Enter alone; no Update is called.
        Assert.True(a.Finished);
        Assert.Equal(mark, r.ExerciseCalification);
    }

    [Theory]
    [InlineData(ExecutionExitCause.EXERCISE_DONE, "Equal")]
    [InlineData(ExecutionExitCause.EXERCISE_CANCELLED, "Different")]
    public void ExitCompareSendsEqualOrDifferent(ExecutionExitCause cause, string ev)
    {
        var c = SO.CreateInstance<ExerciseResultConfiguration>();
        c.ExerciseExitCause = cause;
        var a = new ExecutionExitCompareAction { ExerciseExitCauseResult = new FsmObject { Value = c }, ExitCause = ExecutionExitCause.EXERCISE_DONE, Equal = E("Equal"), Different = E("Different") };
        var f = new Scene().Enter(null, a);
        f.Update();
        Assert.Equal(ev, Scene.Sent(f));
        // ErrorCheck returns empty text while at least one event is set, and the fixed message
        // once both are null.
        Assert.Equal("", a.ErrorCheck());
        a.Equal = a.Different = null;
        Assert.Equal("Action sends no events!", a.ErrorCheck());
    }
}
