using System;
using System.Collections.Generic;
using AppNotificationsClasses;
using notifierlib;
using Xunit;

public class NotifierSchedulerTests
{
  [Fact]
  public void Smoke()
  {
    new NotifierScheduler().CreateTaskSchedule(null);
  }
}
