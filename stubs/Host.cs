// Stand-in for the application platform's host: it loads the assemblies of the product folder, works out
// the active zones, creates the shell components those zones allow and runs the main loop until shutdown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Environment.HostParameters;
using JetBrains.Common.Util.Shell.CommanLineParser;
using JetBrains.DataFlow;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Application.Environment
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ZoneActivatorAttribute : Attribute { }

  public interface IActivate<TZone>
  {
    bool ActivatorEnabled();
  }

  public interface ICommandLine
  {
    T Parse<T>();
  }

  public class JetHost
  {
    internal string[] Args = new string[0];
    internal System.Lazy<ProductBinariesDirArtifact> Packages;
    internal Type EnvironmentZone;
    internal readonly List<object> Items = new List<object>();

    public static JetHost New => new JetHost();

    internal JetHost With(Action<JetHost> change)
    {
      change(this);
      return this;
    }

    internal class CommandLine : ICommandLine
    {
      private readonly string[] myArgs;

      public CommandLine(string[] args) => myArgs = args;

      public T Parse<T>() => CommandLineParser.Parse<T>(myArgs);
    }
  }

  public static class WindowsApplicationHost
  {
    public static JetHost OnConsoleEngine(JetHost host, string[] args) => host.With(h => h.Args = args);

    public static JetHost OnPackagesInFlatFolder(JetHost host, System.Lazy<ProductBinariesDirArtifact> folder) =>
      host.With(h => h.Packages = folder);

    public static JetHost Hosted(JetHost host, HostInfo info, LogSubconfiguration logs) => host;

    public static JetHost InEnvironmentZone<TZone>(JetHost host) => host.With(h => h.EnvironmentZone = typeof(TZone));
  }

  public class JetHostResult
  {
    private readonly bool myWithErrors;

    internal JetHostResult(bool withErrors) => myWithErrors = withErrors;

    public bool IsWithErrors() => myWithErrors;
  }

  public static class JetHostItems
  {
    public static JetHost CustomAdd(JetHost host, object item) => host.With(h => h.Items.Add(item));

    public static JetHostResult CreateAndRun(JetHost host)
    {
      var types = LoadTypes(host.Packages.Value.Folder.FullPath);
      var zones = new HashSet<Type> {host.EnvironmentZone};
      foreach (var type in types.Where(t => t.IsDefined(typeof(ZoneActivatorAttribute), false)))
        if ((bool) type.GetMethod("ActivatorEnabled").Invoke(System.Activator.CreateInstance(type), null))
          zones.UnionWith(ZonesOf(type, typeof(IActivate<>)));
      var markers = types.Where(t => t.IsDefined(typeof(ZoneMarkerAttribute), false)).ToList();
      var components = types.Where(t => t.IsDefined(typeof(ShellComponentAttribute), false) && markers.All(marker =>
        !(t.Namespace == marker.Namespace || t.Namespace.StartsWith(marker.Namespace + ".")) ||
        zones.IsSupersetOf(ZonesOf(marker, typeof(IRequire<>))))).ToList();

      var lifetime = new Lifetime();
      var logger = new Logger();
      var loop = new MainLoop();
      var shutdown = new ApplicationShutdownRequests();
      var items = new List<object> {lifetime, logger, new JetHost.CommandLine(host.Args), loop, shutdown};
      items.AddRange(host.Items);
      object Resolve(Type wanted)
      {
        var item = items.FirstOrDefault(wanted.IsInstanceOfType);
        var component = components.FirstOrDefault(wanted.IsAssignableFrom);
        if (item != null || component == null) return item;
        var constructor = component.GetConstructors().Single();
        var created = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        items.Add(created);
        return created;
      }
      foreach (var component in components) Resolve(component);

      loop.RunUntil(() => shutdown.IsRequested);
      lifetime.Terminate();
      return new JetHostResult(logger.HasErrors);
    }

    private static List<Type> LoadTypes(string folder)
    {
      var types = new List<Type>();
      foreach (var file in Directory.GetFiles(folder))
      {
        try
        {
          types.AddRange(Assembly.LoadFrom(file).GetTypes());
        }
        catch (BadImageFormatException)
        {
          // Not a .NET assembly.
        }
      }
      return types;
    }

    private static IEnumerable<Type> ZonesOf(Type type, Type generic) => type.GetInterfaces()
      .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == generic).Select(i => i.GetGenericArguments()[0]);
  }
}
