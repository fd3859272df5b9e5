namespace JetBrains.DotTraceLauncher.Descriptors
{
  /// <summary>
  /// The environment zone of the launcher host: Program starts the host in it, and every component
  /// of this assembly requires it.
  /// </summary>
  public interface IDotTraceLauncherEnvironmentZone
  {
  }
}
