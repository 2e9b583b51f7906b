using System;
using System.Diagnostics;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// What the tests share: the TAPI stand-in's lines and waiting for work done on other threads.
    /// </summary>
    public static class Harness
    {
        public static void UseTapiLines()
        {
            Environment.SetEnvironmentVariable("TAPI_LINES", "201,202");
        }

        public static void WaitUntil(Func<bool> done, int milliseconds = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > milliseconds) throw new TimeoutException("The wait timed out");
                Thread.Sleep(10);
            }
        }
    }
}
