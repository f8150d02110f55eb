using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;

namespace ShadowMapping.Tests
{
    /// <summary>
    /// MonoGame cannot make a second game in one process, so every test that runs the game runs in
    /// a process of its own: this assembly started again with the test's class and method.
    /// </summary>
    static class ChildProcess
    {
        const string Marker = "SHADOWMAPPING_TEST_PROCESS";

        /// <summary>
        /// In the test host, runs the calling test in a new process and answers true; in that
        /// process answers false, and the test goes on.
        /// </summary>
        public static bool RunElsewhere(object test, [CallerMemberName] string method = null)
        {
            if (Environment.GetEnvironmentVariable(Marker) != null)
            {
                return false;
            }

            ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            start.ArgumentList.Add(typeof(ChildProcess).Assembly.Location);
            start.ArgumentList.Add(test.GetType().FullName);
            start.ArgumentList.Add(method);
            start.Environment[Marker] = "1";
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;

            using (Process process = Process.Start(start))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> error = process.StandardError.ReadToEndAsync();
                bool finished = process.WaitForExit(180000);
                if (!finished)
                {
                    process.Kill(true);
                }
                Assert.True(finished && process.ExitCode == 0, output.Result + error.Result);
            }
            return true;
        }

        static int Main(string[] args)
        {
            object test = Activator.CreateInstance(Type.GetType(args[0]));
            try
            {
                test.GetType().GetMethod(args[1]).Invoke(test, null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }
    }
}
