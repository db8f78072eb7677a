/*
 * Builds a space-separated command line for an Exchange workload item and works out which Exchange
 * backup items a restore needs. ExcData joins the tokens of its context's Command, and yields null
 * when there is no context, no command, or the join throws.
 * OrderExcRestoreItems.performAutoSelectEx first widens the selection with
 * performAutoSelectByVssLocal. It then splits the result into TSM and Local groups and hands each
 * group, with the same-location part of the full list, to performAutoSelectByName. That method
 * walks both lists sorted by name and newest date, and adds the full backup and incrementals each
 * chosen item depends on.
 */
using System;
using System.Linq;
using Capability.Contracts.Exchange;
using static Dp.Client.DpCommon;
using Valmebex.Tasks;
using Valmebex.Diagnostics.Tracing;
using System.Collections.Generic;

namespace Valmebex.Ux.Workloads.Exchange
{
	public class ExcData : IMyData
	{
		#region Constructor
        public ExcData()
        {
            // Fixed at construction, but the setter lets callers change it later.
            WorkloadType = WorkloadType.Exchange;
        }
		#endregion

		#region Public Members

		/// <summary>
		/// Workload type (Exchange)
		/// </summary>
        public WorkloadType WorkloadType { get; set; }

        /// <summary>
        /// Gets the command line.
        /// </summary>
        /// <value>The command.</value>
        public string Command
        {
            get
            {
                // Computed on every read, so it follows any change to Context or its Command.
                return GetCommand();
            }
        }

		/// <summary>
		/// Exchange context.
		/// </summary>
        public IExcContext Context { get; set; }

		/// <summary>
		/// Flag to indicate the command is PowerShell command
		/// </summary>
        public bool PowerShellCommand { get; set; }

        /// <summary>
        /// Exchange layout components
        /// </summary>
        public List<string> Components { get; set; }

		/// <summary>
		/// Data of workload manager namespace node.
		/// </summary>
        public object Data { get; set; }

		/// <summary>
		/// Instance of the corresponding workload manager namespace node.
		/// </summary>
        public Guid NodeInstanceId { get; set; }
		#endregion

		#region Private Helper Functions
        /// <summary>
        /// Gets the command line string.
        /// </summary>
        /// <returns>The command line string.</returns>
        private string GetCommand()
        {
            // Stays null unless Context and its Command are both present and the join succeeds.
            string strCmdLine = null;

            if (Context != null)
            {
                try
                {
                    if (Context.Command != null)
                    {
                        // Joins the command tokens with single spaces, so tokens that contain
                        // spaces are not quoted.
                        strCmdLine = String.Join(" ", Context.Command);
                    }
                    else
                    {
                        strCmdLine = null;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception from reading or joining the command is traced and turns into a
                    // null result instead of propagating.
                    Tm.TraceException(Tm.TraceFm, ex);
                    strCmdLine = null;
                }
            }

            return strCmdLine;
        }

		#endregion

	}

    /// <summary>
    /// Provide interface to order Exchange store on a component.
    /// </summary>
    public class OrderExcRestoreItems
    {
        #region Public methods

        /// <summary>
        /// Select the backup sets from the backup sets.
        /// </summary>
        /// <param name="inputItems">Original input items</param>
        /// <param name="allItems">All items</param>
        /// <returns>Comparer Time and BackupLocation of TSM and Local</returns>
        public static List<IExcRestoreItem> performAutoSelectEx(List<IExcRestoreItem> inputItems, List<IExcRestoreItem> allItems)
        {
            List<IExcRestoreItem> orderedItem;
            List<IExcRestoreItem> tempList;
            List<IExcRestoreItem> finalList = new List<IExcRestoreItem>();

            //All is Selected,also return
            if ((inputItems.Count == 0) || (inputItems.Count == allItems.Count))
            {
                // Returns the caller's own list, not a copy. An equal count is taken to mean
                // everything is already selected, and the matching is skipped.
                return (inputItems);
            }
            // Widens the input first, so the per-location passes below start from the expanded
            // set.
            orderedItem = performAutoSelectByVssLocal(inputItems, allItems);

            //Select the backup sets that belong to TSM
            tempList = orderedItem.FindAll(delegate(IExcRestoreItem item)
            {
                // Case-insensitive match. Items whose location is neither TSM nor Local never
                // reach finalList.
                if (String.Compare(item.BackupLocation, "TSM", true) == 0)
                    return true;

                return false;
            });

            if (tempList.Count > 0)
            {
                List<IExcRestoreItem> tempList1;
                tempList1 = allItems.FindAll(delegate(IExcRestoreItem item)
                {
                    if (String.Compare(item.BackupLocation, "TSM", true) == 0)
                        return true;
                    return false;
                });
                // Only TSM items from allItems are passed in, so a dependency chain cannot cross
                // storage locations.
                finalList.AddRange(performAutoSelectByName(tempList, tempList1));
            }
            tempList = orderedItem.FindAll(delegate(IExcRestoreItem item)
            {
                if (String.Compare(item.BackupLocation, "Local", true) == 0)
                    return true;
                return false;
            });
            if (tempList.Count > 0)
            {
                List<IExcRestoreItem> tempList1;
                tempList1 = allItems.FindAll(delegate(IExcRestoreItem item)
                {
                    if (String.Compare(item.BackupLocation, "Local", true) == 0)
                        return true;
                    return false;
                });

                // Local results are appended after TSM results, so finalList holds all TSM picks
                // first.
                finalList.AddRange(performAutoSelectByName(tempList, tempList1));
            }
            return finalList;
        }


        /// <summary>
        /// Select the backup sets from the backup sets.
        /// </summary>
        /// <param name="inputItems">Original input items</param>
        /// <param name="allItems">All items</param>
        /// <returns>Comparer Time and BackupLocation </returns>
        public static List<IExcRestoreItem> performAutoSelectByName(List<IExcRestoreItem> inputItems, List<IExcRestoreItem> allItems)
        {
            // Both lists are sorted in place below, so a caller that passes its own lists will see
            // them reordered.
            Tm.TraceEnter(Tm.TraceFm);
            List<IExcRestoreItem> outputItems = new List<IExcRestoreItem>();
            int _inputCount, _allCount;

            // Main processes
            if (inputItems.Count > 0 && allItems.Count > 0)
            {
                int inputIndex, allIndex;
                // After sorting, each name's entries run newest to oldest. Scanning forward from a
                // match therefore reaches older backups of the same name.
                inputItems.Sort(NameDateCompare);
                allItems.Sort(NameDateCompare);
                inputIndex = 0;
                allIndex = 0;

                // Runs as a do-while because both counts were checked above. Each continue jumps
                // to the bounds test at the bottom.
                do
                {
                    // inputItem and allItem to compare
                    IExcRestoreItem tempInputItem = inputItems[inputIndex];
                    IExcRestoreItem tempAllItem = allItems[allIndex];

                    //allItem had been selected
                    if (outputItems.Contains(tempAllItem))
                    {
                        // An item already added, for example as part of an earlier dependency
                        // chain, is passed over without advancing inputIndex.
                        allIndex++;
                        continue;
                    }

                    // Level comparisonresult
                    int compareResult = NameDateCompare(tempInputItem, tempAllItem);

                    // inputItem < allItem
                    if (compareResult < 0)
                    {
                        // The input item sorts before the current allItems entry, so it has no
                        // match further on and is dropped.
                        inputIndex++;
                        continue;
                    }
                    // inputItem > allItem
                    if (compareResult > 0)
                    {
                        // The allItems entry is not selected, so only the allItems cursor moves
                        // on.
                        allIndex++;
                        continue;
                    }

                    // inputItem = allItem
                    outputItems.Add(tempAllItem);

                    // type of inputItem is Incremental
                    if (String.Compare(tempInputItem.Type, "Incremental", true) == 0)
                    {
                        // Locate full backup
                        int fullIndex = -1;
                        // Finds the first "Full" entry at or after the match with the same name.
                        // Because dates descend, this is the full backup the incremental builds
                        // on. The search stops at the first entry with a different name.
                        for (int i = allIndex; i < allItems.Count; i++)
                        {
                            if (allItems[i].Name.CompareTo(tempInputItem.Name) != 0)
                            {
                                break;
                            }
                            // Locate
                            if (String.Compare(allItems[i].Type, "Full") == 0)
                            {
                                fullIndex = i;
                                break;
                            }
                        }

                        // Selectthe backup
                        if (fullIndex > -1)
                        {
                            // Adds every incremental between the match and that full backup, since
                            // restoring the chosen incremental needs the whole chain. For example,
                            // with I3, I2 and F1 newest first and I3 chosen, the output is I3, I2,
                            // F1.
                            for (int i = allIndex + 1; i < fullIndex; i++)
                            {
                                if (String.Compare(allItems[i].Type, "Incremental") == 0)
                                {
                                    outputItems.Add(allItems[i]);
                                }
                            }
                            // The full backup is added after its incrementals. If no full backup
                            // is found, only the matched incremental stays in the output.
                            outputItems.Add(allItems[fullIndex]);
                        }
                    }
                    // Type of inputItems is Differential
                    else if (String.Compare(tempInputItem.Type, "Differential", true) == 0)
                    {
                        // Locatefull backup
                        int fullIndex = -1;
                        // A differential depends only on its full backup, so the same forward scan
                        // is used to find the nearest older Full entry for the name.
                        for (int i = allIndex; i < allItems.Count; i++)
                        {
                            if (allItems[i].Name.CompareTo(tempInputItem.Name) != 0)
                            {
                                break;
                            }
                            if (String.Compare(allItems[i].Type, "Full") == 0)
                            {
                                fullIndex = i;
                                break;
                            }
                        }
                        // Selectthe backup if find that
                        if (fullIndex > -1)
                        {
                            // Intermediate entries are skipped here. Only the differential and its
                            // full backup are selected.
                            outputItems.Add(allItems[fullIndex]);
                        }
                    }

                    // Both cursors move past the matched pair. The loop ends as soon as either
                    // list runs out.
                    inputIndex++;
                    allIndex++;
                } while ((inputIndex < inputItems.Count) && (allIndex < allItems.Count));
            }
            else
            {
                // Either list being empty gives an empty result, with no sorting done.
                Tm.TraceReturn(Tm.TraceFm);
                return outputItems;
            }

            _inputCount = inputItems.Count;
            _allCount = allItems.Count;
            Tm.TraceInformation(Tm.TraceFm, string.Format("input count {0}, allitems count {1}, return count {2}", _inputCount, _allCount, outputItems.Count));

            Tm.TraceReturn(Tm.TraceFm);
            return outputItems;
        }

        // Levelall item
        private static int NameDateCompare(IExcRestoreItem itemX, IExcRestoreItem itemY)
        {
            // Orders by name ascending using the current culture's string comparison.
            int result = itemX.Name.CompareTo(itemY.Name);
            if (result == 0)
            {
                // The arguments are swapped, so newer dates sort first. With X on day 2 and Y on
                // day 1 the result is negative, and X comes first.
                return DateTime.Compare(itemY.Date, itemX.Date);
            }
            return result;
        }

        /// <summary>
        /// Select the backup sets from the backup sets that are stored locally.
        /// </summary>
        /// <param name="inputItems">Original input items</param>
        /// <param name="allItems">All items</param>
        /// <returns>Comparer Time and BackupLocation == Local</returns>
        public static List<IExcRestoreItem> performAutoSelectByVssLocal(List<IExcRestoreItem> inputItems, List<IExcRestoreItem> allItems)
        {
            Tm.TraceEnter(Tm.TraceFm);

            List<IExcRestoreItem> outputItems = new List<IExcRestoreItem>();

            // Unlike the checks in performAutoSelectEx, this is an exact, case-sensitive
            // comparison with "Local".
            List<IExcRestoreItem> localItems = inputItems.FindAll(
                delegate(IExcRestoreItem tempitem)
                {
                    return (tempitem.BackupLocation == "Local");
                }
            );

            Tm.TraceInformation(Tm.TraceFm, String.Format("vlinputItems count {0}", localItems.Count));

            if (localItems.Count > 0)
            {
                IEnumerable<IExcRestoreItem> tmpexceptList = new List<IExcRestoreItem>();
                foreach (IExcRestoreItem tmpX in localItems)
                {
                    // Union removes duplicates using the default equality comparer, so items
                    // matched by more than one local selection appear only once.
                    tmpexceptList = tmpexceptList.Union(allItems.FindAll(delegate(IExcRestoreItem tmpY) 
                    {
                        // An item matches a selected local item when location, type and BackupDate
                        // are all equal. The name is not compared, so same-time backups of other
                        // names are pulled in too.
                        return (tmpX.BackupLocation == tmpY.BackupLocation && tmpX.Type == tmpY.Type && tmpX.BackupDate.CompareTo(tmpY.BackupDate) == 0);
                    }));
                }

                // Matched items come first, followed by any input items that are not already
                // present. The input order is not kept.
                outputItems = tmpexceptList.Union(inputItems).ToList();
            }
            else
            {
                // With no local items the result is a copy of inputItems, not the same list.
                outputItems.AddRange(inputItems.ToArray());
            }
                
            int _inputCount = inputItems.Count;
            int _allCount = allItems.Count;
            Tm.TraceInformation(Tm.TraceFm, string.Format("input count {0}, allitems count {1}, return count {2}", _inputCount, _allCount, outputItems.Count));
            
            Tm.TraceReturn(Tm.TraceFm);
            return outputItems;
        }
        #endregion
    }
}
