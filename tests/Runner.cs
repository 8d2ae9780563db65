/*
 * A small test runner: every public static method of Tests is a test; it fails when it throws.
 * Prints one line per failure and the closing count, and exits with 1 when a test failed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

static class Runner
{
    /// <summary>
    /// Job10 and Job17 read this file back to check what the library logged.
    /// </summary>
    public static string LogFile = Path.Combine(Path.GetTempPath(), "cyneVo-tests.log");

    static int Main()
    {
        string config = Path.Combine(Path.GetTempPath(), "cyneVo-tests.config");
        // Writes a single file appender with appendToFile false, so each run starts with an empty
        // log. It logs at DEBUG and above in the pattern "level logger message", which is the
        // shape Job10 searches for, as in "INFO file info line".
        File.WriteAllText(config, "<log4net><appender name='f' type='log4net.Appender.FileAppender'><file value='" + LogFile
            + "'/><appendToFile value='false'/><layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger %message%newline'/></layout>"
            + "</appender><root><level value='DEBUG'/><appender-ref ref='f'/></root></log4net>");
        _cyneVo.Log5NetLocal.Configure(config);
        int passed = 0, failed = 0;
        // Sorting by name fixes the run order, so the Copy_ tests run before the Job tests.
        foreach (var test in typeof(Tests).GetMethods(BindingFlags.Public | BindingFlags.Static).OrderBy(m => m.Name))
        {
            try
            {
                test.Invoke(null, null);
                passed++;
                Console.WriteLine("pass " + test.Name);
            }
            catch (TargetInvocationException e)
            {
                failed++;
                Console.WriteLine("FAIL " + test.Name + ": " + e.InnerException);
            }
        }
        Console.WriteLine(passed + " passed, " + failed + " failed");
        // A non-zero exit code lets scripts detect a failed run.
        return failed > 0 ? 1 : 0;
    }

    public static void Check(bool condition, string what)
    {
        if (!condition)
            throw new Exception("expected " + what);
    }

    public static void Equal(object expected, object actual)
    {
        // object.Equals compares boxed values by type and value, so Equal(1, 1) passes but
        // Equal(1, 1L) fails.
        if (!Equals(expected, actual))
            throw new Exception("expected <" + expected + "> but got <" + actual + ">");
    }

    /// <summary>
    /// Also accepts any subclass of E, so Throws&lt;Exception&gt; passes on any exception. An
    /// exception that is not an E propagates and fails the test.
    /// </summary>
    public static void Throws<E>(Action action) where E : Exception
    {
        try
        {
            action();
        }
        catch (E)
        {
            return;
        }
        throw new Exception("expected " + typeof(E).Name);
    }
}
