/*
 * Acts as the shell's session launcher by building on SessionLauncherBase. It overrides only the
 * hooks where this launcher behaves differently. Session registration and profiling-instance
 * failure get no action of their own. When a session finishes, the launcher queues a shutdown
 * request for the application. Snapshots open in the viewer through the injected OpenSnapshotUtil.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment;
using JetBrains.Common.Util.Shell.Viewers;
using JetBrains.DataFlow;
using JetBrains.Profiler;
using JetBrains.Profiler.InternalLauncher.Launcher;
using JetBrains.Profiler.InternalLauncher.Launcher.Sessions;
using JetBrains.Threading;
using JetBrains.UI.Application;
using JetBrains.Util;
using System;

namespace JetBrains.DotTraceLauncher.ShellComponents
{
  [ShellComponent]
  public class AppBrowserSessionLauncher : SessionLauncherBase
  {
    private readonly Lifetime myLifetime;
    private readonly ApplicationShutdownRequests myShutdown;
    private readonly IThreading myThreading;
    private readonly OpenSnapshotUtil myOpenSnapshotUtil;

    public AppBrowserSessionLauncher([NotNull] Lifetime lifetime, [NotNull] IThreading threading,
      [NotNull] ISessionsSettingsProvider settingsProvider, [NotNull] InternalLauncherUiFactory uiFactory,
      [NotNull] IHostManager hostMgr, [NotNull] OpenSnapshotUtil openSnapshotUtil, IWindowBranding windowBranding,
      IUIApplication uiApplication, [NotNull] ApplicationShutdownRequests shutdown)
      : base(lifetime, threading, settingsProvider, uiFactory, hostMgr, openSnapshotUtil, windowBranding, uiApplication)
    {
      // Only shutdown is checked here because it is the single constructor argument not forwarded
      // to the base.
      if (shutdown == null) throw new ArgumentNullException(nameof(shutdown));
      myLifetime = lifetime;
      myThreading = threading;
      myOpenSnapshotUtil = openSnapshotUtil;
      myShutdown = shutdown;
    }

    protected override void RegisterSession(SessionData sessionData)
    {
    }

    protected override void FinishSession(FileSystemPath sessionFolder)
    {
      // The shutdown request goes through the threading queue under myLifetime instead of running
      // inline within the finish callback.
      myThreading.Queue(myLifetime, "AppBrowserSessionLauncher::FinishSession", () => myShutdown.ShutdownRequested());
    }

    protected override void OpenSnapshot(Artefact artefact)
    {
      artefact.OpenSnapshotInViewer(myOpenSnapshotUtil, "ln");
    }

    protected override void OnProfilingInstanceFailed()
    {
    }
  }
}
