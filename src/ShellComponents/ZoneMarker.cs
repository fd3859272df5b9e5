/*
 * Makes the ShellComponents namespace require the internal launcher, viewer opener and timeline
 * framework zones.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Timeline.Framework.Interface;
using JetBrains.Common.Util.Shell;
using JetBrains.Profiler.InternalLauncher;

namespace JetBrains.DotTraceLauncher.ShellComponents
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IInternalLauncherZone>, IRequire<IViewerOpenerZone>, IRequire<ITimelineFrameworkZone>
  {
  }
}
