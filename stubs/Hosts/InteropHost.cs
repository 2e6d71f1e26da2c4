// Stand-in for the host program that the simulator reports exercises to: answers from its own state.
using System;
using System.IO;
using Domain2;
using TellaDor.Services.Interop;

namespace Hosts
{
    public class InteropHost : IInteropService
    {
        public event Action<IInterOpResult> OnInteropResult;

        public bool ExerciseRunning;
        public bool InterruptOnFailure;
        public IExerciseResult LastResult;
        public ExerciseInfoResponse Response;

        public void BeginExercise()
        {
            if (ExerciseRunning)
            {
                Answer(new InterOpResult(), "An exercise is already running", 409);
                return;
            }
            ExerciseRunning = true;
            Answer(new InterOpResult(), null, 0);
        }

        public void EndExercise(IExerciseResult result)
        {
            if (!ExerciseRunning)
            {
                Answer(new InterOpResult(), "No exercise is running", 409);
                return;
            }
            ExerciseRunning = false;
            LastResult = result;
            Answer(new InterOpResult(), null, 0);
        }

        public void ExerciseInfoRequest()
        {
            var result = new ExerciseInfoInteropResult { PayLoad = Response };
            if (Response == null)
                Answer(result, "No exercise info", 404);
            else if (!string.IsNullOrEmpty(Response.TMFilePath) && !File.Exists(Response.TMFilePath))
                Answer(result, "Training-manager file not downloaded: " + Response.TMFilePath, 502);
            else
                Answer(result, null, 0);
        }

        private void Answer(InterOpResult result, string error, int code)
        {
            result.Success = error == null;
            result.Message = error ?? "OK";
            result.ReturnCode = code;
            result.HasToInterrupt = error != null && InterruptOnFailure;
            OnInteropResult?.Invoke(result);
        }
    }
}
