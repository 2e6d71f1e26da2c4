/*
 * Holds the product configuration: exercise templates by name, the list of offered exercises, the
 * product root, and ScriptableObject settings fetched by type. ExerciseTemplate and
 * ExerciseParameter are serializable so that JsonUtility can fill them, and ExerciseConfiguration
 * wraps one chosen template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TellaDor.Configuration
{
    public interface IConfiguration
    {
        IDictionary<string, IExerciseTemplate> ExerciseTemplatesDB { get; }
        IList<string> ProductExercises { get; }
        T GetSetting<T>() where T : ScriptableObject;
        ProductModel ProductModel { get; }
    }

    public class ProductModel
    {
        public string ProductRoot;
    }

    public class ProductConfiguration : ScriptableObject, IConfiguration
    {
        public List<ScriptableObject> settings = new List<ScriptableObject>();

        public IDictionary<string, IExerciseTemplate> ExerciseTemplatesDB { get; } = new Dictionary<string, IExerciseTemplate>();
        public IList<string> ProductExercises { get; } = new List<string>();
        public ProductModel ProductModel { get; set; } = new ProductModel();

        /// <summary>
        /// Returns the first setting of type T in list order, so with two settings of the same type
        /// the earlier one wins; when there is none, First throws InvalidOperationException.
        /// </summary>
        public T GetSetting<T>() where T : ScriptableObject => settings.OfType<T>().First();
    }

    public interface IExerciseTemplate
    {
        IList<ExerciseParameter> Parameters { get; }
    }

    [Serializable]
    public class ExerciseTemplate : IExerciseTemplate
    {
        public ExerciseParameter[] parameters;

        /// <summary>
        /// The array is exposed as the IList itself, and a null array gives null Parameters. The
        /// explicit implementation means Parameters is visible only through IExerciseTemplate.
        /// </summary>
        IList<ExerciseParameter> IExerciseTemplate.Parameters => parameters;
    }

    [Serializable]
    public class ExerciseParameter
    {
        public string name;
        public string[] values;
    }

    public interface IExerciseConfiguration
    {
        IExerciseTemplate Template { get; }
    }

    public class ExerciseConfiguration : IExerciseConfiguration
    {
        public ExerciseConfiguration(IExerciseTemplate template)
        {
            Template = template;
        }

        public IExerciseTemplate Template { get; }
    }
}
