/*
 * Compares the exit cause stored in an ExerciseResultConfiguration object variable with the
 * configured ExitCause and sends Equal or Different. It does this once on entry, or on every frame
 * when EveryFrame is set.
 */
using HutongGames.PlayMaker;
using TellaDor.Session;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("SMK Exercise")]
    public class ExecutionExitCompareAction : FsmStateAction
    {
        [RequiredField]
        public FsmObject ExerciseExitCauseResult;
        public ExecutionExitCause ExitCause;

        public bool EveryFrame;

        [Tooltip("Event sent if Exit Cause is equal")]
        public FsmEvent Equal;

        [Tooltip("Event sent if Exit Cause is different")]
        public FsmEvent Different;

        /// <summary>
        /// Editor defaults: exit cause EXERCISE_DONE, no variable and no events; EveryFrame keeps
        /// its value.
        /// </summary>
        public override void Reset()
        {
            ExerciseExitCauseResult = null;
            ExitCause = ExecutionExitCause.EXERCISE_DONE;

            Equal = null;
            Different = null;
        }

        public override void OnEnter()
        {
            CompareExitCause();

            if(!EveryFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            CompareExitCause();
        }

        public override string ErrorCheck()
        {
            // An empty string tells the editor the action has no configuration error.
            if (FsmEvent.IsNullOrEmpty(Equal) && FsmEvent.IsNullOrEmpty(Different))
                return "Action sends no events!";
            return "";
        }

        private void CompareExitCause()
        {
            var exitCauseResult = (ExerciseResultConfiguration) ExerciseExitCauseResult.Value;
            
            if (ExitCause != exitCauseResult.ExerciseExitCause)
            {
                // A missing event for the matching branch sends nothing, so one of the two events
                // may be left empty.
                if (Different != null)
                {
                    Fsm.Event(Different);
                }
            }
            else
            {
                if (Equal != null)
                {
                    Fsm.Event(Equal);
                }
            }
        }
    }
}
