// Stand-in for the application platform's shared types (annotations, lifetimes, threading, paths,
// logging, zones and shell components) as the launcher calls them, written from its callers.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.Annotations
{
  public class NotNullAttribute : Attribute { }
  public class CanBeNullAttribute : Attribute { }
}

namespace JetBrains.DataFlow
{
  public class Lifetime
  {
    public bool IsTerminated { get; private set; }

    internal void Terminate() => IsTerminated = true;
  }
}

namespace JetBrains.Threading
{
  public interface IThreading
  {
    void Queue(Lifetime lifetime, string name, Action action);
  }

  internal class MainLoop : IThreading
  {
    private readonly BlockingCollection<(Lifetime, Action)> myQueue = new BlockingCollection<(Lifetime, Action)>();

    public void Queue(Lifetime lifetime, string name, Action action) => myQueue.Add((lifetime, action));

    internal void RunUntil(Func<bool> stop)
    {
      while (!stop())
        if (myQueue.TryTake(out var item, 100) && !item.Item1.IsTerminated) item.Item2();
    }
  }
}

namespace JetBrains.UI.Application
{
  public interface IUIApplication { }
  public interface IWindowBranding { }
}

namespace JetBrains.Util
{
  public class FileSystemPath
  {
    public FileSystemPath(string fullPath) => FullPath = fullPath;

    public string FullPath { get; }

    public FileSystemPath Directory => new FileSystemPath(Path.GetDirectoryName(FullPath));
  }

  public static class FileSystemPathEx
  {
    public static FileSystemPath GetPath(Assembly assembly) => new FileSystemPath(assembly.Location);
  }

  public static class Lazy
  {
    public static System.Lazy<T> Of<T>(Func<T> factory) => new System.Lazy<T>(factory);
  }

  public interface ILogger
  {
    void CatchAsOuterDataError(Action action);
  }

  internal class Logger : ILogger
  {
    public bool HasErrors { get; private set; }

    public void CatchAsOuterDataError(Action action)
    {
      try
      {
        action();
      }
      catch (Exception exception)
      {
        HasErrors = true;
        Console.Error.WriteLine($"ERROR {exception}");
      }
    }
  }

  // Stand-in for the error dialog.
  public static class MessageBox
  {
    public static void ShowError(string text, string caption) => Console.Error.WriteLine($"[{caption}] {text}");
  }
}

namespace JetBrains.Util.Logging
{
  public enum LogSubconfiguration { None }
}

namespace JetBrains.Application
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ShellComponentAttribute : Attribute { }

  public class ApplicationShutdownRequests
  {
    public bool IsRequested { get; private set; }

    public void ShutdownRequested() => IsRequested = true;
  }
}

namespace JetBrains.Application.BuildScript.Application
{
  public class ProductBinariesDirArtifact
  {
    public ProductBinariesDirArtifact(FileSystemPath folder) => Folder = folder;

    public FileSystemPath Folder { get; }
  }
}

namespace JetBrains.Application.BuildScript.Application.Zones
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ZoneMarkerAttribute : Attribute { }
  public interface IRequire<TZone> { }
}

namespace JetBrains.Application.Environment.HostParameters
{
  public class HostInfo
  {
    public static HostInfo CreateForCurrentWave(string name) => new HostInfo();
  }
}

namespace JetBrains.Common.Util.Shell
{
  public interface IDotCommonSharedZone { }
  public interface IViewerOpenerZone { }

  public static class ConsoleHelpers
  {
    public class ExitCodeMixIn
    {
      public int ExitCode { get; set; }
    }
  }
}

namespace JetBrains.Common.Timeline.Framework.Interface
{
  public interface ITimelineFrameworkZone { }
}

namespace JetBrains.Common.Util.Shell.Viewers
{
  // Stand-in for the snapshot viewer, another program: it prints the snapshot.
  [JetBrains.Application.ShellComponent]
  public class OpenSnapshotUtil
  {
    public void OpenSnapshot(FileSystemPath snapshot, string tag)
    {
      Console.WriteLine($"Opening snapshot {snapshot.FullPath} ({tag})");
      Console.Write(File.ReadAllText(snapshot.FullPath));
    }
  }
}
