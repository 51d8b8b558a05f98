/*
 * Turns parsed notification settings into Windows Task Scheduler triggers and a per-offer registry
 * record of upcoming show times. CreateTaskSchedule walks the grouped notifications and then the
 * ungrouped ones, and for each notification calls AddTaskTriggers and then
 * AddNextRunTimeInRegistry with one DateConfig and the offer name. Both steps parse the start from
 * one string using the install date-time format, and treat a result of DateTime.MinValue or
 * MaxValue as unparsed. Each per-offer step logs and swallows its own exceptions, so the loop
 * continues. An exception raised in the loop itself ends the whole pass after it is logged.
 */
namespace notifierlib
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Windows.Forms;
    using AppNotificationsClasses;
    using Microsoft.Win32.TaskScheduler;
    #endregion
    public class NotifierScheduler
    {
        #region Constructors

        public NotifierScheduler()
        {

        }

        #endregion

        #region Public Variables

        /// <summary>
        /// Appended to the localized product name to form the task name passed to every
        /// task-creation call below.
        /// </summary>
        public static string NotifierTaskSuffix = "notifier";
        public static string NotifierTaskStartupSuffix = "notifier_startup";
        /// <summary>
        /// Pruning tolerance in minutes. With 1, a run time 30 seconds ago is kept (-0.5) but one 2
        /// minutes ago is dropped (-2 &lt; -1).
        /// </summary>
        public int maxTimeDifference = 1;

        public AppNotificationS Notifications;
        public string jsonPath;

        private string NotifierDownloadURL = @"http://offers.example/win/dpf/notifier1.json";

        private List<string> lstUtmSrc = new List<string>() { "googleadw" };

        public static string AppCmdParams = "";
        #endregion

        #region Public Methods
        public void HandleNotificationsInGroup()
        {

        }

        public void HandleNotificationsOuter()
        {

        }

        public void CreateTaskSchedule(AppNotificationS Notification)
        {
            try
            {
                // A null input schedules nothing.
                if (Notification == null)
                {
                    return;
                }

                if (Notification.AppNotificationGroups != null && Notification.AppNotificationGroups.Count > 0)
                {
                    foreach (AppNotificationGroups notificationGroup in Notification.AppNotificationGroups)
                    {
                        // Only the group's first DateConfig applies to every notification in it.
                        // An empty list yields null, which fails inside the callees and is logged
                        // there.
                        DateConfig dateConfig = notificationGroup.DateConfig.FirstOrDefault();
                        foreach (AppNotification notification in notificationGroup.AppNotification)
                        {
                            AddTaskTriggers(dateConfig, notification.OfferName);
                            AddNextRunTimeInRegistry(dateConfig, notification.OfferName);
                        }

                    }

                }

                if (Notification.AppNotifications != null && Notification.AppNotifications.Count > 0)
                {
                    foreach (AppNotification notification in Notification.AppNotifications)
                    {
                        // An ungrouped notification uses its own first DateConfig.
                        DateConfig dateConfig = notification.DateConfig.FirstOrDefault();
                        AddTaskTriggers(dateConfig, notification.OfferName);
                        AddNextRunTimeInRegistry(dateConfig, notification.OfferName);
                    }

                }
            }
            catch (Exception ex)
            {
                cGlobalSettings.oLogger.WriteLogException("CreateTaskSchedule:: ", ex);
            }
        }

        public void AddNextRunTimeInRegistry(DateConfig dateConfig, string offerName)
        {
            try
            {

                // Reuses the offer's existing registry record when there is one, so only the
                // fields set below change before it is written back.
                OfferRegistryOperations offerDetails = OfferRegistryOperations.GetOfferDetails(offerName);
                if (offerDetails == null)
                    offerDetails = new OfferRegistryOperations() { OfferName = offerName };

                offerDetails.MaxNoOfImpressions = dateConfig.MaxNoOfImpressions;
                offerDetails.MaxNoOfImpressionsInDay = dateConfig.MaxNoOfImpressionsInDay;

                if (offerDetails.NextRunTime == null)
                    offerDetails.NextRunTime = new List<DateTime>();

                // The list is rebuilt on every call, so times from earlier runs never accumulate.
                offerDetails.NextRunTime.Clear();
                int delayInMinutes = 0;
                // A zero or negative frequency means a single run time with no repeats.
                int repeatFrequencyInMinutes = (dateConfig.RepeatFreqency > 0) ? dateConfig.RepeatFreqency : 0;
                DateTime startTime = GlobalFunctions.getDateTimeFromString(dateConfig.StartDateTime, cGlobalSettings.strInstallDateTimeFormat);

                // A start already past is moved to now. Unparsed starts, read as MinValue or
                // MaxValue, are moved to now as well.
                if (startTime.Date == DateTime.MinValue.Date || startTime.Date == DateTime.MaxValue.Date || startTime < DateTime.Now)
                {
                    startTime = DateTime.Now;
                }

                // delayInMinutes is fixed at 0 here, so this leaves the start unchanged.
                startTime = startTime.Add(new TimeSpan(0, delayInMinutes, 0));
                // When the offer has expired, no times are added, but the emptied list is still
                // written back below.
                if (GlobalFunctions.IsTaskExpire(dateConfig.StartDateTime, dateConfig.EndDayRange) == false)
                {
                    offerDetails.NextRunTime.Add(startTime);

                    if (repeatFrequencyInMinutes > 0)
                    {
                        var tempRepeatDate = startTime.AddMinutes(repeatFrequencyInMinutes);
                        // Repeats are limited to the start's calendar day. For example, a start at
                        // 22:00 with a frequency of 60 adds 22:00 and 23:00, then stops at 00:00.
                        while (tempRepeatDate.Date == startTime.Date)
                        {
                            offerDetails.NextRunTime.Add(tempRepeatDate);
                            tempRepeatDate = tempRepeatDate.AddMinutes(repeatFrequencyInMinutes);
                        }

                    }
                }

                // Drops any time more than maxTimeDifference minutes in the past, which mainly
                // matters for records reused from an earlier run.
                offerDetails.NextRunTime.RemoveAll(dt => dt.Subtract(DateTime.Now).TotalMinutes < -maxTimeDifference);

                OfferRegistryOperations.UpdateOfferRegistry(offerDetails);
            }
            catch (Exception ex)
            {
                cGlobalSettings.oLogger.WriteLogException("UpdateOfferRegistry:: ", ex);
            }
        }
        public void AddTaskTriggers(DateConfig dateConfig, string OfferName)
        {
            try
            {

                // The start defaults to now. The end stays open-ended unless a positive
                // EndDayRange sets it.
                DateTime StartBoundary = DateTime.Now;
                DateTime EndBoundary = DateTime.MaxValue;
                int delayInMinutes = 0;
                int repeatFrequencyInMinutes = (dateConfig.RepeatFreqency > 0) ? dateConfig.RepeatFreqency : 0;

                if (dateConfig.EndDayRange > 0)
                {
                    // An expired offer gets no task at all.
                    if (GlobalFunctions.IsTaskExpire(dateConfig.StartDateTime, dateConfig.EndDayRange) == true)
                        return;
                    // The end is the parsed start plus EndDayRange days. For example, a start on
                    // the 1st at 09:00 with 7 gives the 8th at 09:00. An unparsed start leaves the
                    // end open-ended.
                    EndBoundary = GlobalFunctions.getDateTimeFromString(dateConfig.StartDateTime, cGlobalSettings.strInstallDateTimeFormat);
                    if (EndBoundary != DateTime.MaxValue && EndBoundary != DateTime.MinValue)
                    {
                        EndBoundary = EndBoundary.AddDays(dateConfig.EndDayRange);

                    }
                    else
                        EndBoundary = DateTime.MaxValue;
                }

                DateTime startTime = GlobalFunctions.getDateTimeFromString(dateConfig.StartDateTime, cGlobalSettings.strInstallDateTimeFormat);

                // Only the first matching source, checked in the order Startup, RepeatFrequency,
                // Daily, creates a task. If none matches, nothing is scheduled.
                if (dateConfig.EventSource.Any(x => x == (int)AppNotificationEventSource.Startup))
                {
                    // Only dates are compared, so a start earlier today is kept as it is. An
                    // unparsed start, or one on an earlier day, becomes now.
                    if (startTime.Date == DateTime.MaxValue.Date || startTime.Date == DateTime.MinValue.Date || startTime.Date < StartBoundary.Date)
                        StartBoundary = DateTime.Now;
                    else
                        StartBoundary = startTime;
                    GlobalFunctions.CreateTaskOnLogon(false, cResourceManager.LoadString("PRODUCTNAME") + NotifierTaskSuffix, OfferName, System.Windows.Forms.Application.ExecutablePath, "", delayInMinutes, StartBoundary, EndBoundary);
                }
                else if (dateConfig.EventSource.Any(x => x == (int)AppNotificationEventSource.RepeatFrequency))
                {
                    // A past or unparsed start keeps its time of day but moves to today's date.
                    // For example, a start three days ago at 14:30 becomes today at 14:30, and an
                    // unparsed MinValue start becomes today at 00:00:00.
                    if (startTime.Date == DateTime.MaxValue.Date || startTime.Date == DateTime.MinValue.Date || startTime.Date < StartBoundary.Date)
                        StartBoundary = new DateTime(StartBoundary.Year, StartBoundary.Month, StartBoundary.Day, startTime.Hour, startTime.Minute, startTime.Second).AddMinutes(delayInMinutes);
                    else
                        StartBoundary = startTime.AddMinutes(delayInMinutes);


                    // The repeat interval goes to the task, while the registry holds the matching
                    // list of times for the day.
                    GlobalFunctions.CreateTaskRunRepeatly(cResourceManager.LoadString("PRODUCTNAME") + NotifierTaskSuffix, OfferName, System.Windows.Forms.Application.ExecutablePath, "", delayInMinutes, repeatFrequencyInMinutes, StartBoundary, EndBoundary);
                }
                else if (dateConfig.EventSource.Any(x => x == (int)AppNotificationEventSource.Daily))
                {
                    // The daily task uses the same start-time rule as the repeating branch.
                    if (startTime.Date == DateTime.MaxValue.Date || startTime.Date == DateTime.MinValue.Date || startTime.Date < StartBoundary.Date)
                        StartBoundary = new DateTime(StartBoundary.Year, StartBoundary.Month, StartBoundary.Day, startTime.Hour, startTime.Minute, startTime.Second).AddMinutes(delayInMinutes);
                    else
                        StartBoundary = startTime.AddMinutes(delayInMinutes);


                    GlobalFunctions.CreateTaskRunDaily(cResourceManager.LoadString("PRODUCTNAME") + NotifierTaskSuffix, OfferName, System.Windows.Forms.Application.ExecutablePath, "", delayInMinutes, repeatFrequencyInMinutes, StartBoundary, EndBoundary);

                }

            }
            catch (Exception ex)
            {
                cGlobalSettings.oLogger.WriteLogException("AddTaskTriggers:: ", ex);
            }
        }

        #endregion
    }
}
