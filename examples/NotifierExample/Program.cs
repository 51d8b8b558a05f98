// Schedules an offer configuration the way the product does, then prints what was stored for each
// offer and the task registered for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using AppNotificationsClasses;
using Microsoft.Win32.TaskScheduler;
using notifierlib;

class Program
{
  /// <summary>
  /// Builds an entry with fixed limits of 5 impressions, 2 of them a day, and a single event
  /// source. The start is formatted in the same invariant format the library parses it back with.
  /// </summary>
  static DateConfig Config(DateTime start, int endDayRange, AppNotificationEventSource source)
  {
    return new DateConfig
    {
      MaxNoOfImpressions = 5,
      MaxNoOfImpressionsInDay = 2,
      EndDayRange = endDayRange,
      StartDateTime = start.ToString(cGlobalSettings.strInstallDateTimeFormat, CultureInfo.InvariantCulture),
      EventSource = new List<int> { (int)source }
    };
  }

  static void Main()
  {
    // 10:00 tomorrow, a start that is still in the future when the scheduler runs.
    DateTime tomorrow = DateTime.Today.AddDays(1).AddHours(10);
    var configuration = new AppNotificationS
    {
      AppNotificationGroups = new List<AppNotificationGroups>
      {
        new AppNotificationGroups
        {
          // The group's date configuration serves both offers in it, so their own DateConfig is
          // left unset.
          DateConfig = new List<DateConfig> { Config(tomorrow, 14, AppNotificationEventSource.Startup) },
          AppNotification = new List<AppNotification> { new AppNotification { OfferName = "GroupOfferA" }, new AppNotification { OfferName = "GroupOfferB" } }
        }
      },
      AppNotifications = new List<AppNotification>
      {
        new AppNotification { OfferName = "DailyOffer", DateConfig = new List<DateConfig> { Config(DateTime.Today.AddDays(-1).AddHours(18), 0, AppNotificationEventSource.Daily) } },
        new AppNotification { OfferName = "ExpiredOffer", DateConfig = new List<DateConfig> { Config(DateTime.Today.AddDays(-30), 7, AppNotificationEventSource.Daily) } }
      }
    };

    // Processes the whole configuration, storing registry values for each offer and registering
    // the tasks that the output below reads back.
    new NotifierScheduler().CreateTaskSchedule(configuration);

    using (TaskService taskService = new TaskService())
    {
      foreach (string offer in new[] { "GroupOfferA", "GroupOfferB", "DailyOffer", "ExpiredOffer" })
      {
        OfferRegistryOperations details = OfferRegistryOperations.GetOfferDetails(offer);
        // Run times are printed in the current culture's default DateTime format, not in the
        // stored format.
        Console.WriteLine("{0}: impressions {1}, {2} a day; run times: {3}", offer, details.MaxNoOfImpressions, details.MaxNoOfImpressionsInDay, string.Join(", ", details.NextRunTime));
        // The name is the product name, the scheduler's suffix, an underscore and the offer name,
        // which is the same shape RegisterTask builds from taskName and offerName.
        Task task = taskService.GetTask(cResourceManager.LoadString("PRODUCTNAME") + NotifierScheduler.NotifierTaskSuffix + "_" + offer);
        // ExpiredOffer started 30 days ago with a 7-day range, so it ended 23 days ago and is
        // expected to have no task.
        if (task == null)
          Console.WriteLine("  no task");
        else
        {
          // RegisterTask adds exactly one trigger to a definition, so index 0 is the offer's
          // trigger.
          Trigger trigger = task.Definition.Triggers[0];
          Console.WriteLine("  task {0}: {1} from {2} until {3}", task.Name, trigger.GetType().Name, trigger.StartBoundary, trigger.EndBoundary);
        }
      }
    }
  }
}
