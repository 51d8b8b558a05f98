namespace notifierlib
{
  using System;
  using System.Globalization;
  using System.Security.Principal;
  using Microsoft.Win32.TaskScheduler;

  public static class GlobalFunctions
  {
    /// <summary>
    /// Exact parse in the invariant culture; text that does not parse gives DateTime.MinValue.
    /// </summary>
    public static DateTime getDateTimeFromString(string text, string format)
    {
      DateTime result;
      DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
      return result;
    }

    /// <summary>
    /// True when the offer ran out endDayRange days after its start. An unparsable start or an
    /// endDayRange of zero or less never expires.
    /// </summary>
    public static bool IsTaskExpire(string startDateTime, int endDayRange)
    {
      DateTime start = getDateTimeFromString(startDateTime, cGlobalSettings.strInstallDateTimeFormat);
      return endDayRange > 0 && start != DateTime.MinValue && start.AddDays(endDayRange) < DateTime.Now;
    }

    public static void CreateTaskOnLogon(bool runWithHighestPrivileges, string taskName, string offerName, string exePath, string arguments, int delayInMinutes, DateTime startBoundary, DateTime endBoundary)
    {
      LogonTrigger trigger = new LogonTrigger();
      trigger.UserId = WindowsIdentity.GetCurrent().Name;
      trigger.Delay = TimeSpan.FromMinutes(delayInMinutes);
      RegisterTask(runWithHighestPrivileges, taskName, offerName, exePath, arguments, trigger, startBoundary, endBoundary);
    }

    /// <summary>
    /// The caller has already added the delay to startBoundary.
    /// </summary>
    public static void CreateTaskRunRepeatly(string taskName, string offerName, string exePath, string arguments, int delayInMinutes, int repeatFrequencyInMinutes, DateTime startBoundary, DateTime endBoundary)
    {
      TimeTrigger trigger = new TimeTrigger();
      if (repeatFrequencyInMinutes > 0)
        trigger.Repetition.Interval = TimeSpan.FromMinutes(repeatFrequencyInMinutes);
      RegisterTask(false, taskName, offerName, exePath, arguments, trigger, startBoundary, endBoundary);
    }

    /// <summary>
    /// The caller has already added the delay to startBoundary.
    /// </summary>
    public static void CreateTaskRunDaily(string taskName, string offerName, string exePath, string arguments, int delayInMinutes, int repeatFrequencyInMinutes, DateTime startBoundary, DateTime endBoundary)
    {
      RegisterTask(false, taskName, offerName, exePath, arguments, new DailyTrigger(), startBoundary, endBoundary);
    }

    /// <summary>
    /// Registers the task "taskName_offerName", replacing the offer's earlier task.
    /// </summary>
    private static void RegisterTask(bool runWithHighestPrivileges, string taskName, string offerName, string exePath, string arguments, Trigger trigger, DateTime startBoundary, DateTime endBoundary)
    {
      using (TaskService taskService = new TaskService())
      {
        TaskDefinition definition = taskService.NewTask();
        definition.Principal.RunLevel = runWithHighestPrivileges ? TaskRunLevel.Highest : TaskRunLevel.LUA;
        trigger.StartBoundary = startBoundary;
        trigger.EndBoundary = endBoundary;
        definition.Triggers.Add(trigger);
        definition.Actions.Add(exePath, arguments);
        taskService.RootFolder.RegisterTaskDefinition(taskName + "_" + offerName, definition);
      }
    }
  }
}
