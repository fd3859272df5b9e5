/*
 * Describes the command line as attributed fields that the parser fills. The app path is required
 * and must exist. A working directory is checked for existence only when one is given.
 */
using JetBrains.Common.Util.Shell.CommanLineParser;
using JetBrains.Util;

namespace JetBrains.DotTraceLauncher.ShellComponents
{
  [ExampleHelpInfo("Example (profile standalone app):", @"/app=<path_to_executable> /profiling_type=tracing")]
  public class ProfileOptions
  {
    [FileSystemPathOption("app", "path to the profiled executable", ParamValueDescription = "exe_path", FileExistence = FileSystemPathBaseAttribute.Existence.Yes, Required = true)]
    public readonly FileSystemPath Application;

    [StringOption("args", "arguments for the profiled app", ParamValueDescription = "app_arguments")]
    public readonly string Arguments;

    [FileSystemPathOption("work_dir", "path to the app working directory", ParamValueDescription = "path_to_working_directory", FileExistence = FileSystemPathBaseAttribute.Existence.IfSpecifiedShouldExist)]
    public readonly FileSystemPath WorkingDirectory;

    /// <summary>
    /// This field stays non-readonly and defaults to Sampling when the option is absent.
    /// </summary>
    [EnumOption("profiling_type", "sampling (Default), tracing, linebyline", ParamValueDescription = "profiling_type", DefaultValue = ProfileType.Sampling)]
    public ProfileType ProfileTypeOption;

    [BoolOption("enable_core_logs", "")]
    public readonly bool EnableCoreLogs;

    /// <summary>
    /// RunApplication.ProfileTypeToInfo maps these numeric values onto profiler configuration. Any
    /// value outside 0 through 3 makes that mapping throw.
    /// </summary>
    public enum ProfileType
    {
      Sampling = 0,
      Tracing = 1,
      LineByLine = 2,
      Timeline = 3,
    }
  }
}
