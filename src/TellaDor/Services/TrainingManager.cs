/*
 * Loads an exercise template from a JSON file: the whole file is read and JsonUtility fills an
 * ExerciseTemplate. A missing file throws FileNotFoundException.
 */
using System.IO;
using TellaDor.Configuration;
using UnityEngine;

namespace TellaDor.Services.TrainingManager
{
    public interface ITrainingManagerGlobalService
    {
        IExerciseTemplate LoadExercise(string path);
    }

    public class TrainingManagerGlobalService : ITrainingManagerGlobalService
    {
        public IExerciseTemplate LoadExercise(string path) => JsonUtility.FromJson<ExerciseTemplate>(File.ReadAllText(path));
    }
}
