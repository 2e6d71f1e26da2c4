// Runs the Infraction jobs once and prints what came back.
public static class InfractionJobs
{
    public static void Run()
    {
    }
}
