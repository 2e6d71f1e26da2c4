/*
 * Declares an empty marker interface for exercise results, which the interop service's EndExercise
 * accepts.
 */
namespace Domain2
{
    public interface IExerciseResult
    {
    }
}
