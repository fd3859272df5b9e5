/*
 * Declares activation of six zones through its IActivate interfaces. ActivatorEnabled returns true
 * unconditionally, so this activator cannot switch itself off at runtime.
 */
using JetBrains.Application.Environment;
using JetBrains.Common.Timeline.Framework.Interface;
using JetBrains.Common.Util.Shell;
using JetBrains.Profiler.InternalLauncher;
using JetBrains.Profiler.Zones;

namespace JetBrains.DotTraceLauncher.Descriptors
{
  [ZoneActivator]
  public class Activator : IActivate<IDotCommonSharedZone>,
    IActivate<IInternalLauncherZone>, IActivate<IViewerOpenerZone>,
    IActivate<ITimelineFrameworkZone>, IActivate<IPerformanceProfilerZone>, IActivate<ITimelineProfilerZone>
  {
    public bool ActivatorEnabled()
    {
      return true;
    }
  }
}
