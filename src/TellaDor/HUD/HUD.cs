/*
 * Declares ScriptableObject data holders for a pop-up and for the exercise configuration the
 * free-practice screen has chosen.
 */
using TellaDor.Configuration;
using UnityEngine;

namespace TellaDor.HUD
{
    public class PopUpData : ScriptableObject
    {
        public int buttons;
        public string message;
        public string title;
    }

    public class FreePracticeScreenData : ScriptableObject
    {
        public IExerciseConfiguration ExerciseConfiguration;
    }
}
