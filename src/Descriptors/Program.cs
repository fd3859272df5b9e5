/*
 * Serves as the process entry point and builds a host on the console engine with the raw
 * arguments. Packages load from the folder holding the executing assembly, and the host runs in
 * IDotTraceLauncherEnvironmentZone. An exit-code mix-in joins the host so that components can set
 * the process result.
 */
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment;
using JetBrains.Application.Environment.HostParameters;
using JetBrains.Common.Util.Shell;
using JetBrains.Util;
using JetBrains.Util.Logging;
using System;
using System.Reflection;

namespace JetBrains.DotTraceLauncher.Descriptors
{
  public static class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      var exitCodeMixIn = new ConsoleHelpers.ExitCodeMixIn();
      var result = JetHostItems.CreateAndRun(JetHostItems.CustomAdd(WindowsApplicationHost
        .InEnvironmentZone<IDotTraceLauncherEnvironmentZone>(
          WindowsApplicationHost.Hosted(
            WindowsApplicationHost.OnPackagesInFlatFolder(
              WindowsApplicationHost.OnConsoleEngine(JetHost.New, args),
              Lazy.Of(() => new ProductBinariesDirArtifact(FileSystemPathEx.GetPath(Assembly.GetExecutingAssembly()).Directory))),
            HostInfo.CreateForCurrentWave("DotTraceLauncher"), LogSubconfiguration.None)), exitCodeMixIn));
      // A non-zero code set through the mix-in takes precedence. Otherwise errors in the run give
      // 1, so a clean run with no code set returns 0.
      if (exitCodeMixIn.ExitCode != 0) return exitCodeMixIn.ExitCode;
      return result.IsWithErrors() ? 1 : 0;
    }
  }
}
