/*
 * xUnit tests of the notifier scheduler. They drive it with configurations built here and read the
 * results back from the task service and the current user's registry. Every offer name comes from
 * NewOffer, so the tasks and registry keys of different tests and runs do not collide. The tests
 * check which trigger type a list of event sources yields, when triggers start and end, which
 * offers get no task, and how stored run times and limits are rewritten.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AppNotificationsClasses;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using notifierlib;
using Xunit;

public class NotifierSchedulerTests
{
  private readonly NotifierScheduler scheduler = new NotifierScheduler();
  /// <summary>
  /// 09:00 tomorrow. Because the field is static, it is fixed once when the class loads.
  /// </summary>
  private static readonly DateTime TomorrowAtNine = DateTime.Today.AddDays(1).AddHours(9);
  // Every 30 minutes from 09:00 until the day ends.
  private static readonly DateTime[] TomorrowsRunTimes = Enumerable.Range(0, 30).Select(i => TomorrowAtNine.AddMinutes(30 * i)).ToArray();

  /// <summary>
  /// A GUID in N format is 32 hex digits with no separators, so each offer gets a unique registry
  /// key and task name.
  /// </summary>
  private static string NewOffer()
  {
    return "offer" + Guid.NewGuid().ToString("N");
  }

  /// <summary>
  /// Fixed limits of 3 and 1, and a repeat frequency of 30 minutes. Sources are stored as ints in
  /// the order given, and the trigger-priority test relies on that order.
  /// </summary>
  private static DateConfig Config(DateTime start, int endDayRange, params AppNotificationEventSource[] sources)
  {
    return new DateConfig
    {
      MaxNoOfImpressions = 3,
      MaxNoOfImpressionsInDay = 1,
      RepeatFreqency = 30,
      EndDayRange = endDayRange,
      StartDateTime = start.ToString(cGlobalSettings.strInstallDateTimeFormat, CultureInfo.InvariantCulture),
      EventSource = sources.Select(s => (int)s).ToList()
    };
  }

  /// <summary>
  /// Looks the task up under the name the scheduler registers: product name, suffix, underscore and
  /// offer. Null means no task exists.
  /// </summary>
  private static Trigger TaskTrigger(string offer)
  {
    Task task = new TaskService().GetTask(cResourceManager.LoadString("PRODUCTNAME") + NotifierScheduler.NotifierTaskSuffix + "_" + offer);
    return task == null ? null : task.Definition.Triggers[0];
  }

  [Fact]
  public void CreateTaskSchedule_SchedulesGroupedAndStandaloneOffers()
  {
    string first = NewOffer(), second = NewOffer(), daily = NewOffer(), expired = NewOffer();
    var configuration = new AppNotificationS
    {
      AppNotificationGroups = new List<AppNotificationGroups>
      {
        new AppNotificationGroups
        {
          DateConfig = new List<DateConfig> { Config(TomorrowAtNine, 0, AppNotificationEventSource.Startup), Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily) },
          AppNotification = new List<AppNotification> { new AppNotification { OfferName = first }, new AppNotification { OfferName = second } }
        }
      },
      AppNotifications = new List<AppNotification>
      {
        new AppNotification { OfferName = daily, DateConfig = new List<DateConfig> { Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily) } },
        new AppNotification { OfferName = expired, DateConfig = new List<DateConfig> { Config(DateTime.Now.AddDays(-10), 2, AppNotificationEventSource.Daily) } }
      }
    };

    // A null configuration comes first; the test expects that call to return without throwing.
    scheduler.CreateTaskSchedule(null);
    scheduler.CreateTaskSchedule(configuration);

    Assert.IsType<LogonTrigger>(TaskTrigger(first));
    Assert.IsType<LogonTrigger>(TaskTrigger(second));
    Assert.IsType<DailyTrigger>(TaskTrigger(daily));
    // Started 10 days ago with a 2-day range, so the offer ended 8 days ago and is expected to
    // have no task.
    Assert.Null(TaskTrigger(expired));
    foreach (string offer in new[] { first, second, daily })
      Assert.Equal(TomorrowsRunTimes, OfferRegistryOperations.GetOfferDetails(offer).NextRunTime);
    OfferRegistryOperations expiredDetails = OfferRegistryOperations.GetOfferDetails(expired);
    // The expired offer still gets its limits stored, but no run times.
    Assert.Equal(3, expiredDetails.MaxNoOfImpressions);
    Assert.Equal(1, expiredDetails.MaxNoOfImpressionsInDay);
    Assert.Empty(expiredDetails.NextRunTime);
  }

  [Fact]
  public void AddTaskTriggers_TakesStartupThenRepeatFrequencyThenDaily()
  {
    string startup = NewOffer(), repeating = NewOffer(), daily = NewOffer(), none = NewOffer();

    // Startup is listed last, so a Logon trigger here shows that priority follows the fixed order
    // Startup, RepeatFrequency, Daily, not the list order.
    scheduler.AddTaskTriggers(Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily, AppNotificationEventSource.RepeatFrequency, AppNotificationEventSource.Startup), startup);
    scheduler.AddTaskTriggers(Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily, AppNotificationEventSource.RepeatFrequency), repeating);
    scheduler.AddTaskTriggers(Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily), daily);
    // With no event source at all, no task is expected.
    scheduler.AddTaskTriggers(Config(TomorrowAtNine, 0), none);

    var logon = Assert.IsType<LogonTrigger>(TaskTrigger(startup));
    Assert.Equal(TomorrowAtNine, logon.StartBoundary);
    Assert.False(string.IsNullOrEmpty(logon.UserId));
    var time = Assert.IsType<TimeTrigger>(TaskTrigger(repeating));
    // The RepeatFreqency of 30 from Config becomes a 30-minute repetition interval.
    Assert.Equal(TimeSpan.FromMinutes(30), time.Repetition.Interval);
    Assert.Equal(TomorrowAtNine, time.StartBoundary);
    Assert.IsType<DailyTrigger>(TaskTrigger(daily));
    Assert.Null(TaskTrigger(none));
  }

  [Fact]
  public void AddTaskTriggers_EndsEndDayRangeDaysAfterStartAndSkipsExpiredOffers()
  {
    string ranged = NewOffer(), open = NewOffer(), unparsable = NewOffer(), expired = NewOffer(), pastStart = NewOffer();
    DateConfig unparsableConfig = Config(TomorrowAtNine, 7, AppNotificationEventSource.Daily);
    // "soon" does not match the exact format, so the start parses as DateTime.MinValue.
    unparsableConfig.StartDateTime = "soon";

    scheduler.AddTaskTriggers(Config(TomorrowAtNine, 7, AppNotificationEventSource.Daily), ranged);
    scheduler.AddTaskTriggers(Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily), open);
    scheduler.AddTaskTriggers(unparsableConfig, unparsable);
    // Starts at 09:00 ten days ago with a 2-day range, so it ended eight days ago.
    scheduler.AddTaskTriggers(Config(DateTime.Today.AddDays(-10).AddHours(9), 2, AppNotificationEventSource.Daily), expired);
    // Started at 09:30 three days ago. The expected start is 09:30 today, so a past start keeps
    // its time of day but moves to today.
    scheduler.AddTaskTriggers(Config(DateTime.Today.AddDays(-3).AddHours(9).AddMinutes(30), 0, AppNotificationEventSource.RepeatFrequency), pastStart);

    // The end is the start plus EndDayRange days: 09:00 tomorrow plus 7 gives 09:00 eight days
    // from today.
    Assert.Equal(TomorrowAtNine.AddDays(7), TaskTrigger(ranged).EndBoundary);
    // A range of 0 leaves the trigger's default end of DateTime.MaxValue.
    Assert.Equal(DateTime.MaxValue, TaskTrigger(open).EndBoundary);
    Assert.Equal(DateTime.MaxValue, TaskTrigger(unparsable).EndBoundary);
    // An unparsable start falls back to midnight today.
    Assert.Equal(DateTime.Today, TaskTrigger(unparsable).StartBoundary);
    Assert.Null(TaskTrigger(expired));
    Assert.Equal(DateTime.Today.AddHours(9).AddMinutes(30), TaskTrigger(pastStart).StartBoundary);
  }

  [Fact]
  public void AddNextRunTimeInRegistry_RebuildsRunTimesAndKeepsOtherValues()
  {
    string offer = NewOffer();
    scheduler.AddNextRunTimeInRegistry(Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily), offer);
    // Writes an unrelated value directly into the offer's key, opened for writing, so the test can
    // check that the second call keeps it.
    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\" + cResourceManager.LoadString("PRODUCTNAME") + @"\" + offer, true))
      key.SetValue(NotifierTags.TotalImpressionsShown, 5);
    DateConfig changed = Config(TomorrowAtNine, 0, AppNotificationEventSource.Daily);
    changed.MaxNoOfImpressions = 8;

    scheduler.AddNextRunTimeInRegistry(changed, offer);

    OfferRegistryOperations details = OfferRegistryOperations.GetOfferDetails(offer);
    Assert.Equal(8, details.MaxNoOfImpressions);
    // Run times are rebuilt rather than appended, so the list is still exactly the 30 expected
    // times.
    Assert.Equal(TomorrowsRunTimes, details.NextRunTime);
    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\" + cResourceManager.LoadString("PRODUCTNAME") + @"\" + offer))
      Assert.Equal(5, key.GetValue(NotifierTags.TotalImpressionsShown));
  }

  [Fact]
  public void AddNextRunTimeInRegistry_MovesOnlyPastAndUnparsableStartsToNow()
  {
    string past = NewOffer(), unparsable = NewOffer(), later = NewOffer();
    DateConfig unparsableConfig = Config(TomorrowAtNine, 7, AppNotificationEventSource.Daily);
    unparsableConfig.StartDateTime = "soon";
    // Set one second back because stored times keep only whole seconds, so a time written now can
    // read back up to a second earlier.
    DateTime before = DateTime.Now.AddSeconds(-1);
    // Two minutes after before, with sub-seconds removed (ticks modulo TicksPerSecond subtracted),
    // so the value survives the seconds-only format unchanged.
    DateTime soon = before.AddMinutes(2).AddTicks(-(before.Ticks % TimeSpan.TicksPerSecond));

    // A start three days ago is expected to be moved to the current time.
    scheduler.AddNextRunTimeInRegistry(Config(DateTime.Now.AddDays(-3), 0, AppNotificationEventSource.Daily), past);
    scheduler.AddNextRunTimeInRegistry(unparsableConfig, unparsable);
    scheduler.AddNextRunTimeInRegistry(Config(soon, 0, AppNotificationEventSource.Daily), later);

    foreach (string offer in new[] { past, unparsable })
      Assert.InRange(OfferRegistryOperations.GetOfferDetails(offer).NextRunTime[0], before, DateTime.Now);
    // A start two minutes ahead is expected to be stored exactly as given.
    Assert.Equal(soon, OfferRegistryOperations.GetOfferDetails(later).NextRunTime[0]);
  }

  [Fact]
  public void FailingOfferIsLogged()
  {
    string offer = NewOffer();
    string logFile = cGlobalSettings.oLogger.strLogFilePath;
    // Records the log's current length so that only text appended by this test is searched.
    long logLength = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;

    // EventSource is left null, and the test expects an ArgumentNullException to be caught and
    // logged under the method name, with no task registered.
    scheduler.AddTaskTriggers(new DateConfig { StartDateTime = "soon" }, offer);

    Assert.Null(TaskTrigger(offer));
    using (var reader = new StreamReader(logFile))
    {
      // Skipping to the earlier length keeps older log entries with the same text from satisfying
      // the assertion.
      reader.BaseStream.Seek(logLength, SeekOrigin.Begin);
      Assert.Contains("AddTaskTriggers:: System.ArgumentNullException", reader.ReadToEnd());
    }
  }
}
