/*
 * Drives ScheduleManager directly in a fresh VALMEBEX_HOME: schedules are created, read back, run,
 * disabled and deleted. Create wraps CreateSchedule with a fixed start of 2024-01-02 10:30 and the
 * description "nightly copy", and returns its result code, where 0 means the schedule was made.
 * RunSchedule starts the task, and WaitForActivity polls until its history entry can be read. The
 * class shares the VALMEBEX_HOME collection with ReportTests because it changes that variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Valmebex.Common;
using Valmebex.Scheduler;
using Xunit;

namespace Valmebex.Tests
{
    [Collection("VALMEBEX_HOME")]
    public class SchedulerTests : IDisposable
    {
        readonly string before = Environment.GetEnvironmentVariable("VALMEBEX_HOME");
        readonly ScheduleManager sm = new ScheduleManager();

        public SchedulerTests()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", Product.NewHome());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_HOME", before);
        }

        /// <summary>
        /// The message set through ref msg is discarded; callers check only the result code, and
        /// arguments not named here go in as null or false.
        /// </summary>
        int Create(string name, string body, string period, string repeatEvery, DateTime? end = null, string days = null, string months = null)
        {
            string msg = string.Empty;
            var start = new DateTime(2024, 1, 2, 10, 30, 0);
            return sm.CreateSchedule(ScheduleManager.ScheduleAction.Create, name, start, start, end, body, false, "nightly copy",
                period, repeatEvery, null, days, months, false, null, null, ref msg);
        }

        List<SchTasksResults> WaitForActivity(string name)
        {
            // Tries up to 120 times at 500 ms, about 60 seconds, and then returns an empty list,
            // so Assert.Single fails instead of the test hanging.
            for (int i = 0; i < 120; i++)
            {
                var list = sm.GetListActivitiesForSchedules(new List<string> { name });
                // A read that meets SchedLaunch's write half-done comes back as one error entry: read again.
                if (list.Count > 0 && list[0].Name == name)
                {
                    return list;
                }
                Thread.Sleep(500);
            }
            return new List<SchTasksResults>();
        }

        [Fact]
        public void DailyScheduleIsCreatedListedRunDisabledAndDeleted()
        {
            Assert.Equal(0, Create("Daily Copy", "echo copied the data", "daily", "1"));

            var item = Assert.Single(sm.GetSchedules());
            Assert.Equal("Daily Copy", item.TaskName);
            Assert.Equal("daily", item.ScheduleType);
            Assert.Equal("1", item.RepeatEvery);
            Assert.Equal("Ready", item.Status);
            // The space in the task name becomes an underscore in the script's file name.
            Assert.EndsWith("Daily_Copy.cmd", item.TaskToRun);

            sm.RunSchedule("Daily Copy");
            var run = Assert.Single(WaitForActivity("Daily Copy"));
            Assert.Equal(0, run.RC);
            Assert.Equal("nightly copy", run.Description);
            // ResultsFilename is relative to the scheduler results folder.
            Assert.Contains("copied the data", File.ReadAllText(Path.Combine(Folders.FmSnapinSchedulerResultsFolder, run.ResultsFilename)));

            sm.DisableSchedule("Daily Copy");
            Assert.Equal("Disabled", sm.GetSchedules("Daily Copy")[0].Status);

            sm.DeleteSchedule("Daily Copy");
            Assert.Empty(sm.GetSchedules());
        }

        [Fact]
        public void HourlyScheduleWithoutEndComesBackAsHourlyWithNoDuration()
        {
            Assert.Equal(0, Create("Every Two Hours", "echo x", "Hourly", "2"));

            var item = sm.GetSchedules("Every Two Hours")[0];
            // "Hourly" goes in capitalised and comes back in lower case; with no end date the
            // duration reads "disabled".
            Assert.Equal("hourly", item.ScheduleType);
            Assert.Equal("2", item.RepeatEvery);
            Assert.Equal("disabled", item.RepeatUntilDuration);
        }

        [Fact]
        public void HourlyScheduleWithATextRepeatIsNotCreated()
        {
            // A repeat that is not a number gives a nonzero code and leaves no schedule behind.
            Assert.NotEqual(0, Create("Every Few Hours", "echo x", "Hourly", "few"));
            Assert.Empty(sm.GetSchedules());
        }

        [Fact]
        public void MonthlyRepeatTextComesFromTheTaskXml()
        {
            Assert.Equal(0, Create("Month End", "echo x", "monthly", "LASTDAY", months: "JAN,FEB"));

            var item = sm.GetSchedules("Month End")[0];
            Assert.Equal("monthly", item.ScheduleType);
            // LASTDAY is stored and read back as "Lastday", while the month list JAN,FEB is shown
            // as full month names in the repeat text.
            Assert.Equal("Lastday", item.RepeatEvery);
            Assert.Equal(string.Format(Valmebex.Resources.Messages.FmString.RepeatingEveryMonth4, "January,February"), sm.GetRepeatValueString(item));
        }

        [Fact]
        public void FailingTaskBodyIsRecordedWithItsExitCode()
        {
            Assert.Equal(0, Create("Fails", "exit 7", "daily", "1"));

            sm.RunSchedule("Fails");

            // The body's "exit 7" is recorded as the run's RC.
            Assert.Equal(7, Assert.Single(WaitForActivity("Fails")).RC);
        }
    }
}
