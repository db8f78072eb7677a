/*
 * Reads and writes XML files: it turns typed objects to and from XML files, and it prunes XML
 * history logs by date. The pruning and deleting methods all follow the same steps. They load the
 * file into an XElement, collect the matching elements into a list with ToList, remove each one,
 * and save the whole tree back over the same file. Errors are passed to Tm.TraceException rather
 * than thrown, except for the registry read in PruneManagedCapacityHistory. The two Create methods
 * write the empty root and item container that the scheduled-task and managed-capacity pruners
 * later look up by name.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Xml
{	
	public class XmlUtils
	{
		/// <summary>
		/// Reads factory specific settings from the specified xml file.
		/// </summary>
		/// <param name="xmlFilename">Name of xml file</param>
		public FactorySettings GetFactorySettings(string xmlFilename)
		{
			FactorySettings factorySettings = null;			
			if (File.Exists(xmlFilename))
			{
				factorySettings = Deserialize<FactorySettings>(xmlFilename);				
			}

			if (factorySettings == null)
			{
				factorySettings = new FactorySettings();
			}

			return factorySettings;
		}

		/// <summary>
		/// A null or empty filename does nothing. An existing file is overwritten, and any
		/// exception is passed to Tm.TraceException instead of reaching the caller.
		/// </summary>
		public void SerializeToXml<T>(string filename, T item)
		{
			try
			{
                if (!string.IsNullOrEmpty(filename))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    TextWriter writer = new StreamWriter(filename);
                    serializer.Serialize(writer, item);
                    writer.Close();
                }
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);				
			}
		}

		/// <summary>
		/// Returns default(T) when reading fails, for example when the file is missing or the XML
		/// does not match T. For reference types that is null, so callers must check the result.
		/// </summary>
		public T Deserialize<T>(string filename)
		{
			var result = default(T);
			try
			{				
				TextReader stream = new StreamReader(filename);
                try
                {
                    var serializer = new XmlSerializer(typeof(T));
                    result = (T)serializer.Deserialize(stream);
                }
				finally
				{					
					// The finally block closes the reader whether or not deserializing throws.
					if (stream != null)
					{
						stream.Close();
					}
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);				
			}
			return result;
		}		

		/// <summary>
		/// Removes every history item whose name, time stamp, execution time and results filename
		/// all equal the arguments, and deletes each match's results file as well.
		/// </summary>
		public void DeleteScheduledTaskHistoryItem(string scheduleName, DateTime timeStamp, TimeSpan executionTime, string resultsFilename)
		{
			try
			{
				var filename = Files.PathCombine(Folders.FmSnapinSchedulerFolder, "ScheduledTaskHistory.xml");
                
				if (File.Exists(filename))
				{
					// A file without a ScheduleHistoryItems element, or with an item whose
					// attributes are missing or cannot be parsed, throws inside the query. The
					// outer catch then handles it and the file is not saved.
					var scheduledTaskHistory = XElement.Load(filename);

					// DateTime and TimeSpan are compared with ==, so a match needs equal ticks
					// after parsing the attribute text.
					var items = (from el in scheduledTaskHistory.Element("ScheduleHistoryItems").Descendants("Item") 
						let tmpExecutionTime = TimeSpan.Parse(el.Attribute("ExecutionTime").Value)
						let tmpScheduleName = el.Attribute("Name").Value
						let tmpTimeStamp = DateTime.Parse(el.Attribute("TimeStamp").Value)
						let tmpResultsFilename = el.Attribute("ResultsFilename").Value
                        where executionTime == tmpExecutionTime &&
								scheduleName.Equals(tmpScheduleName) &&
								timeStamp == tmpTimeStamp &&
								resultsFilename.Equals(tmpResultsFilename)
						select el).ToList();

                    string xmlResultsFilename = null;
					foreach (var item in items)
					{
                        // Deleting the results file has its own try block, so a failed delete is
                        // handed to Tm.TraceException and the XML item is still removed.
                        try
                        {
                            xmlResultsFilename = item.Attribute("ResultsFilename").Value;
                            if (!string.IsNullOrEmpty(xmlResultsFilename))
                            {
                                if (File.Exists(xmlResultsFilename))
                                {
                                    File.Delete(xmlResultsFilename);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Tm.TraceException(Tm.TraceFm, ex);
                        }
                        if (item != null)
						{
							item.Remove();
						}
					}

					scheduledTaskHistory.Save(filename);
				}
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);				
			}
		}

		/// <summary>
		/// Pruning runs only when the registry flag is set.
		/// </summary>
		public void PruneScheduledTaskHistory()
		{
			try
			{
                var regUtils = new RegistryUtils();
				
                var enabled = regUtils.PruningEnabledScheduledTaskHistory;

                if (enabled)
                {
                    var days = regUtils.DaysToKeepScheduledHistory;
                    // The cutoff is now minus the configured number of days. With 30 days, an item
                    // stamped 31 days ago is older than trimDate and is removed, while one stamped
                    // 29 days ago is kept.
                    var trimDate = DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0));
			        
                    var filename = Files.PathCombine(Folders.FmSnapinSchedulerFolder, "ScheduledTaskHistory.xml");
                
				    if (File.Exists(filename))
				    {
					    var scheduledTaskHistory = XElement.Load(filename);

					    var items = (from el in scheduledTaskHistory.Element("ScheduleHistoryItems").Descendants("Item") 
						    select new { el, timeStamp = DateTime.Parse(el.Attribute("TimeStamp").Value) }
						    into @t where trimDate > @t.timeStamp select @t.el).ToList();

					    string xmlResultsFilename = null;
					    foreach (var item in items)
					    {
                            try
                            {
                                xmlResultsFilename = item.Attribute("ResultsFilename").Value;
                                if (!string.IsNullOrEmpty(xmlResultsFilename))
                                {
                                    if (File.Exists(xmlResultsFilename))
                                    {
                                        File.Delete(xmlResultsFilename);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Tm.TraceException(Tm.TraceFm, ex);
                            }
                            if (item != null)
						    {
							    item.Remove();
						    }
					    }

					    scheduledTaskHistory.Save(filename);
				    }
                }
			}
			catch (Exception ex)
			{
				Tm.TraceException(Tm.TraceFm, ex);				
			}
		}

        /// <summary>
        /// Writes a ScheduleHistory root holding an empty ScheduleHistoryItems element, which is
        /// the layout that the delete and prune methods expect.
        /// </summary>
        public static void CreateScheduledTaskHistory(string fileName)
        {
            var scheduledTaskHistory = new XElement("ScheduleHistory",
                                                    new XElement("ScheduleHistoryItems"));
            scheduledTaskHistory.Save(fileName);
        }

        /// <summary>
        /// Prunes both managed-capacity logs with the same retention setting. Unlike the other
        /// pruning methods, the registry reads here sit outside a try block, so an exception from
        /// them reaches the caller.
        /// </summary>
        public void PruneManagedCapacityHistory()
        {
			var regUtils = new RegistryUtils();
			
            var enabled = regUtils.PruningEnabledManagedCapacityHistory;

            if (enabled)
            {
                string managedCapacityLog = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistorySql.xml");
                PruneManagedCapacityLog(managedCapacityLog);

                managedCapacityLog = Files.PathCombine(Folders.FmSnapinManagedCapacityFolder, "ManagedCapacityHistoryExc.xml");
                PruneManagedCapacityLog(managedCapacityLog);
            }
        }

        /// <summary>
        /// Removes Item elements whose Date attribute is older than the retention cutoff. The days
        /// setting is read again on every call.
        /// </summary>
        private static void PruneManagedCapacityLog(string managedCapacityLog)
        {
            try
            {
                var regUtils = new RegistryUtils();

                var days = regUtils.DaysToKeepManagedCapacityHistory;
                var trimDate = DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0));

                if (File.Exists(managedCapacityLog))
                {
                    var mch = XElement.Load(managedCapacityLog);

                    var items = (from el in mch.Element("ManagedCapacityItems").Descendants("Item")
                        select new {el, date = DateTime.Parse(el.Attribute("Date").Value)}
                        into @t where trimDate > @t.date select @t.el).ToList();

                    foreach (var item in items)
                    {
                        if (item != null)
                        {
                            item.Remove();
                        }
                    }

                    mch.Save(managedCapacityLog);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

		/// <summary>
		/// Removes operation elements at any depth whose timestamp is older than the given number
		/// of days.
		/// </summary>
		public static void PruneXmlLog(string xmlLog, int days)
        {
            try
            {
                var trimDate = DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0));
                if (File.Exists(xmlLog))
                {
                    // The file is read with Encoding.Default and the stream is closed before
                    // pruning, so the file is no longer held open when Save writes over it.
                    var fs = new FileStream(xmlLog, FileMode.Open);
                    var sr = new StreamReader(fs, Encoding.Default);
                    var mch = XElement.Load(sr);
					fs.Close();
					fs.Dispose();

                    // The timestamp is a count of seconds since the Unix epoch. ToLocalTime treats
                    // the unspecified-kind epoch as UTC, so 86400 becomes one day after the epoch
                    // in UTC, shown in local time.
                    var items = (from el in mch.Descendants("operation")
                        select new { el, date = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(long.Parse(el.Attribute("timestamp").Value)).ToLocalTime() } 
                        into @t where trimDate > @t.date select @t.el).ToList();

                    foreach (var item in items)
                    {
                        if (item != null)
                        {
                            item.Remove();
                        }
                    }

                    mch.Save(xmlLog);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Writes a ManagedCapacityHistory root holding an empty ManagedCapacityItems element, the
        /// container that PruneManagedCapacityLog reads.
        /// </summary>
        public static void CreateManagedCapacityHistory(string fileName)
        {
            var managedCapacityHistory = new XElement("ManagedCapacityHistory",
                        new XElement("ManagedCapacityItems"));
            managedCapacityHistory.Save(fileName);
        }
    }
}
