// Stand-in for the profiler: its zones, its profiling configuration and its session launcher. There is no
// profiler here, so a session runs the application as it is and writes a text snapshot of what it was asked.
using System;
using System.Diagnostics;
using System.IO;
using JetBrains.Common.Util.Shell.Viewers;
using JetBrains.DataFlow;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configuration.Info;
using JetBrains.Profiler.Configuration.Options;
using JetBrains.Profiler.InternalLauncher.Launcher.Sessions;
using JetBrains.Profiler.InternalLauncher.ProfilingInstance;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Profiler.Windows.Options;
using JetBrains.Threading;
using JetBrains.UI.Application;
using JetBrains.Util;

namespace JetBrains.Profiler.Zones
{
  public interface IPerformanceProfilerZone { }
  public interface ITimelineProfilerZone { }
}

namespace JetBrains.Profiler.InternalLauncher
{
  public interface IInternalLauncherZone { }
}

namespace JetBrains.Profiler.Configuration.Info
{
  public interface IInfo { }
  public class TimelineInfo : IInfo { }
}

namespace JetBrains.Profiler.Configuration.Options
{
  public enum ReprofileDisableReason { None }

  public class HostOptions
  {
    public ReprofileDisableReason ReprofileDisableReason { get; set; }
  }
}

namespace JetBrains.Profiler.Windows.Argument
{
  public class StandaloneArgument
  {
    public string FileName { get; set; }
    public string Arguments { get; set; }
    public string WorkingDirectory { get; set; }
  }
}

namespace JetBrains.Profiler.Windows.HostParameters
{
  public class LocalHostParameters
  {
    public bool CanShowElevationDialog { get; set; }
  }
}

namespace JetBrains.Profiler.Windows.Info
{
  public enum MeasureType { Sampling, Tracing, LineByLine }

  public class PerformanceInfo : IInfo
  {
    public MeasureType MeasureType { get; set; }
  }
}

namespace JetBrains.Profiler.Windows.Options
{
  public enum ControlKind { EmulateDevenv }
  [Flags] public enum CoreLogMask { None = 0, All = ~0 }

  public class CoreOptions
  {
    public ControlKind ControlKind { get; set; }
    public CoreLogMask? CoreLogMask { get; set; }
  }
}

namespace JetBrains.Profiler.Configuration
{
  public class ProfileConfiguration
  {
    public StandaloneArgument Argument { get; set; }
    public IInfo Info { get; set; }
    public LocalHostParameters HostParameters { get; set; }
    public HostOptions HostOptions { get; set; }
    public CoreOptions CoreOptions { get; set; }
  }
}

namespace JetBrains.Profiler
{
  public class Artefact
  {
    private readonly FileSystemPath mySnapshot;

    public Artefact(FileSystemPath snapshot) => mySnapshot = snapshot;

    public void OpenSnapshotInViewer(OpenSnapshotUtil openSnapshotUtil, string tag) => openSnapshotUtil.OpenSnapshot(mySnapshot, tag);
  }
}

namespace JetBrains.Profiler.InternalLauncher.ProfilingInstance
{
  public interface IProfilingInstance { }
}

namespace JetBrains.Profiler.InternalLauncher.Launcher.Sessions
{
  public interface ISession
  {
    IProfilingInstance StartProfile(ProfileConfiguration configuration);
  }

  public interface ISessionLauncher
  {
    ISession CreateNewSession(bool activate);
  }
}

namespace JetBrains.Profiler.InternalLauncher.Launcher
{
  public interface ISessionsSettingsProvider { }
  public interface IHostManager { }
  public class InternalLauncherUiFactory { }

  public class SessionData
  {
    public SessionData(FileSystemPath folder) => Folder = folder;

    public FileSystemPath Folder { get; }
  }

  public abstract class SessionLauncherBase : ISessionLauncher
  {
    private readonly Lifetime myLifetime;
    private readonly IThreading myThreading;

    protected SessionLauncherBase(Lifetime lifetime, IThreading threading, ISessionsSettingsProvider settingsProvider,
      InternalLauncherUiFactory uiFactory, IHostManager hostMgr, OpenSnapshotUtil openSnapshotUtil,
      IWindowBranding windowBranding, IUIApplication uiApplication)
    {
      myLifetime = lifetime;
      myThreading = threading;
    }

    protected abstract void RegisterSession(SessionData sessionData);
    protected abstract void FinishSession(FileSystemPath sessionFolder);
    protected abstract void OpenSnapshot(Artefact artefact);
    protected abstract void OnProfilingInstanceFailed();

    public ISession CreateNewSession(bool activate)
    {
      var session = new Session(this, new SessionData(new FileSystemPath(Directory.CreateTempSubdirectory("session").FullName)));
      RegisterSession(session.Data);
      return session;
    }

    private class Session : ISession, IProfilingInstance
    {
      private readonly SessionLauncherBase myLauncher;

      public Session(SessionLauncherBase launcher, SessionData data)
      {
        myLauncher = launcher;
        Data = data;
      }

      public SessionData Data { get; }

      public IProfilingInstance StartProfile(ProfileConfiguration configuration)
      {
        var argument = configuration.Argument;
        Process process;
        try
        {
          process = Process.Start(new ProcessStartInfo(argument.FileName, argument.Arguments ?? "")
            {WorkingDirectory = argument.WorkingDirectory ?? "", UseShellExecute = false});
        }
        catch
        {
          myLauncher.OnProfilingInstanceFailed();
          throw;
        }
        process.WaitForExitAsync().ContinueWith(_ => myLauncher.myThreading.Queue(myLauncher.myLifetime,
          "SessionLauncherBase::Snapshot", () => Finish(configuration, process.ExitCode)));
        return this;
      }

      private void Finish(ProfileConfiguration configuration, int exitCode)
      {
        var snapshot = new FileSystemPath(Path.Combine(Data.Folder.FullPath, "snapshot.txt"));
        var type = configuration.Info is PerformanceInfo performance ? performance.MeasureType.ToString() : "Timeline";
        File.WriteAllText(snapshot.FullPath, $"Application: {configuration.Argument.FileName} {configuration.Argument.Arguments}\n" +
          $"Profiling type: {type}\nCore log mask: {configuration.CoreOptions.CoreLogMask?.ToString() ?? "unset"}\n" +
          $"Exit code: {exitCode}\n");
        myLauncher.OpenSnapshot(new Artefact(snapshot));
        myLauncher.FinishSession(Data.Folder);
      }
    }
  }
}
