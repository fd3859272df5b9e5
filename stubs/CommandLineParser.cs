// Stand-in for the shared command-line parser: options of the form /name=value (a bool option as /name alone)
// are read into the fields of an options class after the option attributes on those fields.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using JetBrains.Util;

namespace JetBrains.Common.Util.Shell.CommanLineParser
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ExampleHelpInfoAttribute : Attribute
  {
    public ExampleHelpInfoAttribute(string title, string example)
    {
      Title = title;
      Example = example;
    }

    public string Title { get; }
    public string Example { get; }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public abstract class OptionAttribute : Attribute
  {
    protected OptionAttribute(string name, string description)
    {
      Name = name;
      Description = description;
    }

    public string Name { get; }
    public string Description { get; }
    public string ParamValueDescription { get; set; }
    public bool Required { get; set; }
  }

  public class StringOptionAttribute : OptionAttribute
  {
    public StringOptionAttribute(string name, string description) : base(name, description) { }
  }

  public class BoolOptionAttribute : OptionAttribute
  {
    public BoolOptionAttribute(string name, string description) : base(name, description) { }
  }

  public class EnumOptionAttribute : OptionAttribute
  {
    public EnumOptionAttribute(string name, string description) : base(name, description) { }

    public object DefaultValue { get; set; }
  }

  public abstract class FileSystemPathBaseAttribute : OptionAttribute
  {
    protected FileSystemPathBaseAttribute(string name, string description) : base(name, description) { }

    public enum Existence { Yes, IfSpecifiedShouldExist }

    public Existence FileExistence { get; set; }
  }

  public class FileSystemPathOptionAttribute : FileSystemPathBaseAttribute
  {
    public FileSystemPathOptionAttribute(string name, string description) : base(name, description) { }
  }

  public class CommandLineParserException : Exception
  {
    public CommandLineParserException(string message) : base(message) { }
  }

  public class CommandLineHelpShownException : Exception { }

  public static class CommandLineParser
  {
    public static T Parse<T>(string[] args)
    {
      var options = Options<T>();
      var given = args.ToLookup(arg => arg.Split('=')[0]);
      if (given.Contains("/?") || given.Contains("/help")) throw new CommandLineHelpShownException();
      var unknown = given.FirstOrDefault(arg => options.All(o => "/" + o.Option.Name != arg.Key));
      if (unknown != null) throw new CommandLineParserException($"Unknown option {unknown.Key}");

      var result = Activator.CreateInstance<T>();
      foreach (var (field, option) in options)
      {
        var arg = given["/" + option.Name].LastOrDefault();
        if (arg == null && option.Required) throw new CommandLineParserException($"Option /{option.Name} is required");
        var value = arg == null ? (option as EnumOptionAttribute)?.DefaultValue : Convert(option, arg.Split('=', 2).ElementAtOrDefault(1), field.FieldType);
        if (value != null) field.SetValue(result, value);
      }
      return result;
    }

    private static object Convert(OptionAttribute option, string value, Type type)
    {
      if (option is BoolOptionAttribute) return true;
      if (string.IsNullOrEmpty(value)) throw new CommandLineParserException($"Option /{option.Name} needs a value");
      if (option is EnumOptionAttribute)
      {
        var member = Enum.GetNames(type).FirstOrDefault(n => n.Equals(value, StringComparison.OrdinalIgnoreCase));
        return member != null ? Enum.Parse(type, member) : throw new CommandLineParserException($"Option /{option.Name} has no value '{value}'");
      }
      if (!(option is FileSystemPathBaseAttribute)) return value;
      var path = Path.GetFullPath(value);
      return File.Exists(path) || Directory.Exists(path)
        ? new FileSystemPath(path)
        : throw new CommandLineParserException($"Path '{path}' of option /{option.Name} does not exist");
    }

    public static string GetHelp<T>()
    {
      var help = new StringBuilder();
      foreach (var (_, option) in Options<T>())
        help.AppendLine($"  /{option.Name}{(option is BoolOptionAttribute ? "" : $"=<{option.ParamValueDescription}>")}  " +
          $"{option.Description}{(option.Required ? " (required)" : "")}");
      var example = typeof(T).GetCustomAttribute<ExampleHelpInfoAttribute>();
      return help.AppendLine(example.Title).AppendLine("  " + example.Example).ToString();
    }

    private static (FieldInfo Field, OptionAttribute Option)[] Options<T>() => typeof(T).GetFields()
      .Select(f => (f, f.GetCustomAttribute<OptionAttribute>())).Where(o => o.Item2 != null).ToArray();
  }
}
