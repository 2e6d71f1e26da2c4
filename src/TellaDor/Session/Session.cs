/*
 * Declares how an exercise ended and an asset that holds that cause.
 */
using UnityEngine;

namespace TellaDor.Session
{
    public enum ExecutionExitCause { EXERCISE_DONE, EXERCISE_CANCELLED }

    public class ExerciseResultConfiguration : ScriptableObject
    {
        public ExecutionExitCause ExerciseExitCause;
    }
}
