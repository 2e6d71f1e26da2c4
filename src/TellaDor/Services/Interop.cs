/*
 * Declares the interop service that begins and ends exercises and requests exercise info. Its
 * methods return nothing, so outcomes arrive through OnInteropResult as results that carry
 * success, a message, a return code and an interrupt flag; the info result adds an untyped
 * PayLoad.
 */
using System;
using System.Collections.Generic;
using Domain2;

namespace TellaDor.Services.Interop
{
    public interface IInteropService
    {
        event Action<IInterOpResult> OnInteropResult;
        void BeginExercise();
        void EndExercise(IExerciseResult result);
        void ExerciseInfoRequest();
    }

    public interface IInterOpResult
    {
        bool Success { get; }
        /// <summary>
        /// Message is the only member the interface lets callers set.
        /// </summary>
        string Message { get; set; }
        bool HasToInterrupt { get; }
        int ReturnCode { get; }
    }

    public class InterOpResult : IInterOpResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public bool HasToInterrupt { get; set; }
        public int ReturnCode { get; set; }
    }

    public class ExerciseInfoInteropResult : InterOpResult
    {
        public object PayLoad;
    }

    public class ExerciseInfoResponse
    {
        public string ExerciseType;
        public string TMFilePath;
        public string ScheduledExercise;
        public Dictionary<string, string> ExerciseConfig;
    }
}
