namespace AppNotificationsClasses
{
  using System.Collections.Generic;

  /// <summary>
  /// The offer configuration (notifier1.json): groups of offers and standalone offers.
  /// </summary>
  public class AppNotificationS
  {
    public List<AppNotificationGroups> AppNotificationGroups { get; set; }
    public List<AppNotification> AppNotifications { get; set; }
  }

  /// <summary>
  /// Offers that share the group's date configuration.
  /// </summary>
  public class AppNotificationGroups
  {
    public List<DateConfig> DateConfig { get; set; }
    public List<AppNotification> AppNotification { get; set; }
  }

  public class AppNotification
  {
    public string OfferName { get; set; }
    public List<DateConfig> DateConfig { get; set; }
  }

  /// <summary>
  /// When an offer runs and how often it may be shown. EventSource holds AppNotificationEventSource values.
  /// </summary>
  public class DateConfig
  {
    public int MaxNoOfImpressions { get; set; }
    public int MaxNoOfImpressionsInDay { get; set; }
    public int RepeatFreqency { get; set; }
    public int EndDayRange { get; set; }
    public string StartDateTime { get; set; }
    public List<int> EventSource { get; set; }
  }

  public enum AppNotificationEventSource
  {
    Startup,
    RepeatFrequency,
    Daily
  }
}
