// Stand-in for the Flurry analytics service: prints each event with its parameters instead of
// sending it.
using System;
using System.Collections.Generic;
using System.Linq;

public static class Flurry
{
    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Console.WriteLine("Flurry " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}
