/*
 * Ties this namespace to the launcher environment zone that Program hosts.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.DotTraceLauncher.Descriptors;

namespace JetBrains.DotTraceLauncher
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<IDotTraceLauncherEnvironmentZone>
  {
  }
}
