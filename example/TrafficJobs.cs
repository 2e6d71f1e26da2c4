// Runs the Traffic jobs once and prints what came back.
public static class TrafficJobs
{
    public static void Run()
    {
    }
}
