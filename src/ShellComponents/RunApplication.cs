/*
 * Performs the whole launch inside the constructor, so it runs once when the shell creates the
 * component. It parses the command line into ProfileOptions and builds a standalone profiling
 * configuration from it. It then asks the session launcher for a session and starts profiling.
 * Every failure path requests application shutdown. Parse and help errors show the usage text
 * first, while unexpected errors show their message and are rethrown.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Environment;
using JetBrains.Common.Util.Shell;
using JetBrains.Common.Util.Shell.CommanLineParser;
using JetBrains.Common.Util.Shell.Viewers;
using JetBrains.DataFlow;
using JetBrains.DotTraceLauncher.Descriptors;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.Profiler.Configuration.Options;
using JetBrains.Profiler.InternalLauncher;
using JetBrains.Profiler.InternalLauncher.Launcher.Sessions;
using JetBrains.Profiler.InternalLauncher.ProfilingInstance;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Profiler.Windows.Options;
using JetBrains.Util;
using static JetBrains.Profiler.Windows.Info.MeasureType;
using static JetBrains.Profiler.Windows.Options.CoreLogMask;

namespace JetBrains.DotTraceLauncher.ShellComponents
{
  [ShellComponent]
  public sealed class RunApplication
  {
    public RunApplication([NotNull] Lifetime lifetime, [NotNull] ILogger logger, [NotNull] ICommandLine commandLine, [NotNull] ApplicationShutdownRequests shutdown, [NotNull] ISessionLauncher sessionLauncher)
    {
      if (lifetime == null) throw new ArgumentNullException(nameof(lifetime));
      if (logger == null) throw new ArgumentNullException(nameof(logger));
      if (commandLine == null) throw new ArgumentNullException(nameof(commandLine));
      if (shutdown == null) throw new ArgumentNullException(nameof(shutdown));
      if (sessionLauncher == null) throw new ArgumentNullException(nameof(sessionLauncher));
      // The whole launch runs under CatchAsOuterDataError, which receives anything rethrown by the
      // last catch.
      logger.CatchAsOuterDataError(() =>
      {
        try
        {
          var profileOptions = commandLine.Parse<ProfileOptions>();

          // A null mask leaves core logging unset; with the flag on, the mask takes every category.
          var coreLogMask = profileOptions.EnableCoreLogs ? (CoreLogMask?) All : null;

          // An optional path left null, such as a missing work_dir, reaches the argument as null
          // through the null-conditional operator.
          var profileConfiguration = new ProfileConfiguration
          {
            Argument = new StandaloneArgument
            {
              FileName = profileOptions.Application?.FullPath,
              Arguments = profileOptions.Arguments,
              WorkingDirectory = profileOptions.WorkingDirectory?.FullPath
            },
            Info = ProfileTypeToInfo(profileOptions.ProfileTypeOption),
            HostParameters = new LocalHostParameters
            {
              CanShowElevationDialog = true,
            },
            HostOptions = new HostOptions
            {
              ReprofileDisableReason = ReprofileDisableReason.None
            },
            CoreOptions = new CoreOptions
            {
              ControlKind = ControlKind.EmulateDevenv,
              CoreLogMask = coreLogMask
            }
          };

          var session = sessionLauncher.CreateNewSession(true);
          // Null results throw the private exit exception, which the catch below turns into a
          // plain shutdown with no dialog.
          if (session == null) throw new DotTraceLauncherExitException();

          var profilingInstance = session.StartProfile(profileConfiguration);
          if (profilingInstance == null) throw new DotTraceLauncherExitException();
        }
        catch (CommandLineHelpShownException)
        {
          // The parser's own help exception carries no message, so a fixed title goes above the
          // usage text.
          ShowDialog("Invalid command line", CommandLineParser.GetHelp<ProfileOptions>());
          shutdown.ShutdownRequested();
        }
        catch (CommandLineParserException exception)
        {
          ShowDialog(exception.Message, CommandLineParser.GetHelp<ProfileOptions>());
          shutdown.ShutdownRequested();
        }
        catch (DotTraceLauncherExitException)
        {
          shutdown.ShutdownRequested();
        }
        catch (Exception exception)
        {
          ShowDialog(exception.Message);
          shutdown.ShutdownRequested();
          // The rethrow occurs after shutdown is requested, so the outer handler still receives
          // the failure.
          throw;
        }
      });
    }

    private static void ShowDialog(string shortMessage, [CanBeNull] string helpMessage = null)
    {
      // When help text is present, it follows the message on a new line. For example, "Bad option"
      // with help "X" shows "Bad option\nX".
      MessageBox.ShowError(helpMessage == null ? shortMessage : $"{shortMessage}\n{helpMessage}", "dotTrace");
    }

    /// <summary>
    /// Sampling, Tracing and LineByLine differ only in MeasureType on a PerformanceInfo, while
    /// Timeline selects a TimelineInfo instead.
    /// </summary>
    private static IInfo ProfileTypeToInfo(ProfileOptions.ProfileType profileType)
    {
      switch (profileType)
      {
        case ProfileOptions.ProfileType.Sampling:
          return new PerformanceInfo {MeasureType = Sampling};
        case ProfileOptions.ProfileType.Tracing:
          return new PerformanceInfo {MeasureType = Tracing};
        case ProfileOptions.ProfileType.LineByLine:
          return new PerformanceInfo {MeasureType = LineByLine};
        case ProfileOptions.ProfileType.Timeline:
          return new TimelineInfo();
        default:
          throw new ArgumentOutOfRangeException(nameof(profileType), profileType, null);
      }
    }

    /// <summary>
    /// This exception serves only as an internal signal to stop the launch quietly and never leaves
    /// the constructor.
    /// </summary>
    private class DotTraceLauncherExitException : Exception
    {
    }
  }
}
