// Stand-in for the Windows Task Scheduler (NuGet package TaskScheduler, namespace
// Microsoft.Win32.TaskScheduler), which reaches the Windows service through COM and so does not run
// here. Only the members notifierlib and its tests call, with the package's signatures. Registered
// tasks are kept in this process so that they can be read back.
namespace Microsoft.Win32.TaskScheduler
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  public class TaskService : Component
  {
    private static readonly Dictionary<string, Task> registeredTasks = new Dictionary<string, Task>();

    public TaskFolder RootFolder
    {
      get { return new TaskFolder(registeredTasks); }
    }

    public TaskDefinition NewTask()
    {
      return new TaskDefinition();
    }

    /// <summary>
    /// Returns null when no task of that name is registered.
    /// </summary>
    public Task GetTask(string taskPath)
    {
      lock (registeredTasks)
      {
        Task task;
        registeredTasks.TryGetValue(taskPath.TrimStart('\\'), out task);
        return task;
      }
    }
  }

  public class TaskFolder
  {
    private readonly Dictionary<string, Task> tasks;

    internal TaskFolder(Dictionary<string, Task> tasks)
    {
      this.tasks = tasks;
    }

    /// <summary>
    /// Creates the task or replaces the one of the same name.
    /// </summary>
    public Task RegisterTaskDefinition(string path, TaskDefinition definition)
    {
      Task task = new Task { Name = path.TrimStart('\\'), Definition = definition };
      lock (tasks)
        tasks[task.Name] = task;
      return task;
    }
  }

  public class Task
  {
    public string Name { get; internal set; }
    public TaskDefinition Definition { get; internal set; }
  }

  public class TaskDefinition
  {
    public TriggerCollection Triggers { get; } = new TriggerCollection();
    public ActionCollection Actions { get; } = new ActionCollection();
    public TaskPrincipal Principal { get; } = new TaskPrincipal();
  }

  public enum TaskRunLevel
  {
    LUA,
    Highest
  }

  public class TaskPrincipal
  {
    public TaskRunLevel RunLevel { get; set; }
  }

  public class TriggerCollection
  {
    private readonly List<Trigger> triggers = new List<Trigger>();

    public int Count
    {
      get { return triggers.Count; }
    }

    public Trigger this[int index]
    {
      get { return triggers[index]; }
    }

    public TTrigger Add<TTrigger>(TTrigger unboundTrigger) where TTrigger : Trigger
    {
      triggers.Add(unboundTrigger);
      return unboundTrigger;
    }
  }

  /// <summary>
  /// Nothing reads the actions back, so none are kept.
  /// </summary>
  public class ActionCollection
  {
    public ExecAction Add(string path, string arguments = null, string workingDirectory = null)
    {
      return new ExecAction(path, arguments, workingDirectory);
    }
  }

  public class ExecAction
  {
    public ExecAction(string path, string arguments = null, string workingDirectory = null)
    {
      Path = path;
      Arguments = arguments;
      WorkingDirectory = workingDirectory;
    }

    public string Path { get; set; }
    public string Arguments { get; set; }
    public string WorkingDirectory { get; set; }
  }

  public class RepetitionPattern
  {
    /// <summary>
    /// Zero: no repetition.
    /// </summary>
    public TimeSpan Interval { get; set; }
  }

  public abstract class Trigger
  {
    public DateTime StartBoundary { get; set; } = DateTime.MinValue;
    public DateTime EndBoundary { get; set; } = DateTime.MaxValue;
    public RepetitionPattern Repetition { get; } = new RepetitionPattern();
  }

  public class LogonTrigger : Trigger
  {
    public string UserId { get; set; }
    public TimeSpan Delay { get; set; }
  }

  public class TimeTrigger : Trigger
  {
  }

  public class DailyTrigger : Trigger
  {
    public DailyTrigger(short daysInterval = 1)
    {
      DaysInterval = daysInterval;
    }

    public short DaysInterval { get; set; }
  }
}
