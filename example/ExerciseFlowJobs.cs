// Runs the ExerciseFlow jobs once and prints what came back.
public static class ExerciseFlowJobs
{
    public static void Run()
    {
    }
}
