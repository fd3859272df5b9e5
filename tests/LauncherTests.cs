/*
 * Drives the launcher end to end in one process: each test hands an argument list to Program.Main
 * through Run, then checks the exit code and the text captured from standard output and standard
 * error. The cases start real executables such as /usr/bin/touch and /bin/true, so they need a
 * Unix-like system.
 */
using System;
using System.IO;
using JetBrains.DotTraceLauncher.Descriptors;
using Xunit;

namespace Launcher.Tests
{
  public class LauncherTests
  {
    private static (int Code, string Output, string Error) Run(params string[] args)
    {
      // Both writers are put back in finally, so a throwing Main cannot leave later tests writing
      // into these buffers.
      var (output, error, oldOutput, oldError) = (new StringWriter(), new StringWriter(), Console.Out, Console.Error);
      Console.SetOut(output);
      Console.SetError(error);
      try
      {
        return (Program.Main(args), output.ToString(), error.ToString());
      }
      finally
      {
        Console.SetOut(oldOutput);
        Console.SetError(oldError);
      }
    }

    [Fact]
    public void ProfilesTheApplicationWithItsArgumentsInItsWorkingDirectory()
    {
      var folder = Directory.CreateTempSubdirectory().FullName;
      // touch creates the relative file ran inside the working directory, which shows that
      // /work_dir reached the started process.
      var (code, output, _) = Run("/app=/usr/bin/touch", "/args=ran", "/work_dir=" + folder, "/profiling_type=tracing");
      Assert.Equal(0, code);
      Assert.True(File.Exists(Path.Combine(folder, "ran")));
      Assert.Contains("Profiling type: Tracing\nCore log mask: unset\nExit code: 0", output);
    }

    [Fact]
    public void TimelineWithCoreLogsAndSamplingByDefault()
    {
      Assert.Contains("Profiling type: Timeline\nCore log mask: All", Run("/app=/bin/true", "/profiling_type=timeline", "/enable_core_logs").Output);
      Assert.Contains("Profiling type: Sampling\nCore log mask: unset", Run("/app=/bin/true").Output);
    }

    [Theory]
    [InlineData("/args=-l", "/app")]
    [InlineData("/app=/no/such/file", "/app")]
    [InlineData("/app=/bin/ls /profiling_type=fast", "/profiling_type")]
    [InlineData("/app=/bin/ls /fast", "/fast")]
    public void BadCommandLineShowsUsageAndStartsNothing(string args, string option)
    {
      // Every case must still exit with 0, print nothing to standard output, and name the option
      // on standard error, with the /app usage line on the next line.
      var (code, output, error) = Run(args.Split(' '));
      Assert.Equal(0, code);
      Assert.Equal("", output);
      Assert.Matches($"{option}.*\n  /app=<exe_path>", error);
    }

    [Fact]
    public void HelpRequestShowsUsage()
    {
      var (code, _, error) = Run("/?");
      Assert.Equal(0, code);
      Assert.Contains("Invalid command line\n  /app=<exe_path>", error);
    }

    [Fact]
    public void FailedStartIsLoggedAsError()
    {
      var text = Path.GetTempFileName();
      // The new temporary file is not executable, so the start is expected to fail with Permission
      // denied, be logged as ERROR, and make the exit code 1.
      var (code, _, error) = Run("/app=" + text);
      Assert.Equal(1, code);
      Assert.Contains("Permission denied\nERROR", error);
    }
  }
}
