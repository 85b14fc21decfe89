// Stand-in for Mindscape.Raygun4Net's RaygunClient, the client of an error-tracking service that
// can't be had here: it writes the report (message, Data entries, stack) to standard error.
using System;
using System.Collections;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        // The key would name the account on the service; there is no service to send to.
        public RaygunClient(string apiKey)
        {
        }

        public void Send(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            Console.Error.WriteLine("Crash report: " + exception.GetType().FullName + ": " + exception.Message);
            foreach (DictionaryEntry entry in exception.Data)
            {
                Console.Error.WriteLine("  " + entry.Key + " = " + entry.Value);
            }
            Console.Error.WriteLine(exception.StackTrace);
            for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                Console.Error.WriteLine("Caused by: " + inner.GetType().FullName + ": " + inner.Message);
                Console.Error.WriteLine(inner.StackTrace);
            }
        }
    }
}
