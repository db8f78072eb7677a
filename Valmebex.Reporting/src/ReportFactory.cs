/*
 * Maps a report name to a BaseReporting subclass and gives it the computer list. The name is
 * matched without case and with surrounding spaces removed.
 */
using System;
using System.Collections.Generic;


namespace Valmebex.Reporting
{
    public static class ReportFactory
    {
        private const string activitysummary = "activitysummary";
        private const string activity = "activity";
        private const string licenses = "licenses";
        private const string mc = "managedcapacity";
        private const string software = "software";


        public static BaseReporting Create(string reportName, List<Valmebex.Model.IComputer> iComputerList)
        {
            BaseReporting rpt = null;
            // For example, " Licenses " becomes "licenses" and selects LicenseReport. A null
            // reportName throws here.
            switch (reportName.Trim().ToLowerInvariant())
            {
                case activity:
                    rpt = new ActivityReport() { IComputerList = iComputerList };
                    break;
                case activitysummary:
                    rpt = new ActivitySummary() { IComputerList = iComputerList };
                    break;
                case licenses:
                    rpt = new LicenseReport() { IComputerList = iComputerList };
                    break;
                case mc:
                    rpt = new ManagedCapacityReport() { IComputerList = iComputerList };
                    break;
                case software:
                    rpt = new SoftwareReport() { IComputerList = iComputerList };
                    break;
                // Any name not matched above falls back to the software report instead of failing.
                default:
                    rpt = new SoftwareReport() { IComputerList = iComputerList } ;
                    break;
            }
            return rpt;
        }

    }
}
