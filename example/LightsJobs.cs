// Runs the Lights jobs once and prints what came back.
public static class LightsJobs
{
    public static void Run()
    {
    }
}
