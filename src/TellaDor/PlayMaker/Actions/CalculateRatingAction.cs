/*
 * Grades a finished exercise as pass (1), fail (0) or not rated (-1) and writes the grade into the
 * ExerciseResult held by the FSM object variable, finishing the state at once. The grade averages
 * a goals score and an infractions score and passes when that average is 5 or more.
 */
using System;
using HutongGames.PlayMaker;
using TellaDor.Services;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("SMK Exercise")]
    public class CalculateRatingAction : FsmStateAction
    {

        [Inject] 
        private IContextService context;
        
        public FsmObject ExerciseResult;
        private ExerciseResult exerciseResults;

        public override void OnEnter()
        {
            base.OnEnter();

            exerciseResults = (ExerciseResult) ExerciseResult.Value;
            exerciseResults.ExerciseCalification = CalculateRating();
            Finish();
        }

        private int CalculateRating()
        {
            bool exerciseType = context.GetVariableValue<bool>("ExerciseType");

            bool hasGoals = exerciseResults.Goals?.Count > 0;
            bool hasInfractions = exerciseResults.StartingPoints > 0;

            // Not rated when the context's ExerciseType flag is false, or when there are neither
            // goals nor positive StartingPoints.
            if (!(exerciseType && !ObjectUtil.IsNull(exerciseResults)) || !(hasGoals | hasInfractions)) return -1;

            // Averages only the scores that apply: goals 7.5 and infractions 5 give 6.25, a pass.
            float exerciseRating =
                (
                    (hasGoals ? CalculateGoalsRating() : 0) 
                  + (hasInfractions ? CalculateInfractionsRating() : 0) 
                ) / (hasGoals & hasInfractions ? 2 : 1);
            
            Debug.Log($"CalculateRatingAction: Calification: {exerciseRating}");
            return exerciseRating >= 5 ? 1 : 0;
        }

        private float CalculateInfractionsRating()
        {
            // The two sign factors cancel, so this equals 5 + EndPoints / StartingPoints * 5:
            // EndPoints equal to StartingPoints gives 10, zero gives 5, minus StartingPoints gives
            // 0.
            return 5 + (exerciseResults.EndPoints >= 0 ? 1 : - 1) *
                   (exerciseResults.EndPoints / exerciseResults.StartingPoints * 5 *
                    (exerciseResults.EndPoints >= 0 ? 1 : -1));
        }

        private float CalculateGoalsRating()
        {
            // Share of goals whose Achieved is "1", times 10; 3 of 4 gives 7.5.
            return ((float) exerciseResults.Goals.FindAll(x => x.Achieved.Equals("1")).Count / exerciseResults.Goals.Count) * 10;
        }
    }
}
