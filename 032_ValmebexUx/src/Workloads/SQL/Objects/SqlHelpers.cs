#pragma warning disable 1591

namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.ServiceProcess;

    using Capability.Contracts.Sql;
    using Valmebex.Xml;

    public class AvailabilityDatabaseProperties
    {

        public String DatabaseName { get; set; } 
        public String Replica { get; set; }
        public String SynchronizationState { get; set; } 
        public String Issues { get; set; }
    }

    public class AvailabilityReplicaProperties
    {

        public String ServerInstance { get; set; }
        public Int32 BackupPriority { get; set; }
        public String Role { get; set;} 
        public String Issues { get; set;} 
        public String Preferred { get; set;}
        public String ConnectionState { get; set;}
        public String RollupSynchronizationState { get; set;}
        public String AvailabilityMode { get; set;}
    }
    
    // Error Codes used by the Filtering Selected item
    //
    public class OrderSelectedError
    {
        public static int AUTOSELECTED_SUCCEED          = 0;  //SUCCEED
        /// <summary>
        /// Value 100 marks full VSS and legacy backups being selected together.
        /// </summary>
        public static int AUTOSELECTED_FULLVSSANDLEGCY  = 100;//my defined error no, FULLVSSANDLEGACY exsits at the same time.
    }

    /// <summary>
    /// This class handle when we select a full backup then the differential 
    /// backup that belong to the same day, it will atomatically filter all 
    /// the selected item in the GridView. This class use to handle VSS fuull
    /// and differential backup type. If the select is with Legcy backup type
    /// this class should return the error. 
    /// </summary>
    public class HandleSqlVSSAutoSelected : IHandleAutoSelected
    {


        /// <summary>
        /// Candidate items. After init they are kept in sorted order, and _tempArray flags them by
        /// the same index.
        /// </summary>
        private List<ISqlRestoreItem> _oriItemsLst;
        private List<ISqlRestoreItem> _outSelectItemsLst;

        private List<String> _errorMesageList;

        /// <summary>
        /// Sized to _oriItemsLst when init runs, so init must run again after more items are added.
        /// </summary>
        private bool[] _tempArray;

        public HandleSqlVSSAutoSelected()
        {
            _oriItemsLst    = new List<ISqlRestoreItem>();
            _outSelectItemsLst = new List<ISqlRestoreItem>();
            _errorMesageList = new List<string>();
        }

        // <summary>
        // User's select item add to this item list
        // </summary>
        public void AddOriItems(ISqlRestoreItem item)
        {
            _oriItemsLst.Add(item);
        }


        // <summary>
        // init and sort the all the restore item
        // </summary>
        public int init()
        {
            int result = OrderSelectedError.AUTOSELECTED_SUCCEED;

            // An empty list returns -1 and leaves the flag array unallocated.
            if(_oriItemsLst.Count <= 0)
            {
                return -1;
            }

            _tempArray = new bool[_oriItemsLst.Count];
            for (int i = 0; i < _oriItemsLst.Count; i++)
            {
                _tempArray[i] = false;
            }

            // Sorting fixes the index order that the flags and the output use.
            Sort(ref _oriItemsLst);

            return result;
        }


        // <summary>
        // Sort all the items as we want.
        // </summary>
        public void Sort(ref List<ISqlRestoreItem> itemlst)
        {
            // Sorts the field _oriItemsLst whatever list is passed in.
            _oriItemsLst.Sort(SortVSSRestoreItem);
        }

        // <summary>
        // function to compare how to sort SortVSSRestoreItem
        // DateTime seems only correct to sort by Day
        // So, if it is backup for tonight for differntial backup and there is a full backup just after tenight
        // These two backup will in diffent day. I can not figure out what is why windows store this kind of info
        // in Date.
        // So, I use another way to Sort, compare BackupDate First, it compose of time & Date.
        //     if it is the same, then check if date the same
        //     DateTime seems only correct to sort by Day
        // </summary>
        private static int SortVSSRestoreItem(ISqlRestoreItem restoreItemA, ISqlRestoreItem restoreItemB)
        {
            //for filename: DB20120909001958_Diff.dmp (DB2012 09/09/2012 00:19:58 Differential)
            //          we get  restoreItemA.Date -> 12/7/2011 12:23:08 PM restoreItemA.BackupDate->     20120909001958000
            int result = DateTime.Compare(restoreItemA.Date, restoreItemB.Date);
                       
            if (result == 0)
                result = String.Compare(restoreItemA.BackupDate, restoreItemB.BackupDate, true);
            
            return result;
        }
        
        // <summary>
        // Fliter user's selection by the policy. If we cannot do mannul fliter, the we still the order we get to order.
        //  for most of the time, we will omit error of this function, so that we can try to recover
        // </summary>
        public int AutoSelected(List<ISqlRestoreItem> itemlst)
        {
            int result = OrderSelectedError.AUTOSELECTED_SUCCEED;
            _outSelectItemsLst.Clear();

            // Snapshot in sorted order, so index i matches _tempArray[i].
            ISqlRestoreItem[] orileftlst = _oriItemsLst.ToArray();

            for (int i = 0; i < _oriItemsLst.Count; i++)
            {
                _tempArray[i] = false;
            }

            // AutoSelected the item in the list item by item that user specified.
            foreach(ISqlRestoreItem item in itemlst)
            {
                // Only the last item's result is kept; a failure from an earlier item is
                // overwritten.
                result = AutoSelectedPolicy(item);
            }

            // Output follows the sorted candidate order, not the order of itemlst.
            if (result == OrderSelectedError.AUTOSELECTED_SUCCEED)
            {
                for (int i = 0; i < _oriItemsLst.Count; i++)
                {
                    if(_tempArray[i])
                    {
                        _outSelectItemsLst.Add(orileftlst[i]);
                    }
                }
            }

            return result;
        }

          // <summary>
          // Policy how to filter the input item (only one item from restore list). 
          // the goal itemis to get item selectitem and item unselectedlst.
          // If standard we define is not meet, then return fail to Application (then application should 
          // disable user's selected )
          // The outpue to this console is the array with the same size of origin items, with entire group and 
          // full backup be selected.
          // </summary>
        private int AutoSelectedPolicy(ISqlRestoreItem item)
        {
            int result = OrderSelectedError.AUTOSELECTED_SUCCEED;

            // Lookup is by reference, so an equal but different object is not found and gives -1.
            int index = findIndex(_oriItemsLst, item);

            if(index == -1)
            {
                return -1;
            }

            ISqlRestoreItem[] orileftlst = _oriItemsLst.ToArray();

            // A non-VSS item selects only itself.
            if(item.Backuplocation != TDPBackupLocation.Vss)
            {
                _tempArray[index] = true;
                return OrderSelectedError.AUTOSELECTED_SUCCEED;
            }
            
            // front
            int tmpidx = index;
            // Together the two scans cover the whole list and flag every item with the same
            // BackupDate (case-insensitive), location and backup type. This includes the item
            // itself.
            for(; tmpidx > -1; tmpidx--)
            {
                if(String.Compare(orileftlst[tmpidx].BackupDate, item.BackupDate, true) == 0)
                {
                    if (orileftlst[tmpidx].Backuplocation != item.Backuplocation)
                    {
                        continue;
                    }

                    if (orileftlst[tmpidx].BackupType != item.BackupType)
                    {
                        continue;
                    }

                    _tempArray[tmpidx] = true;
                }
            }
           
            // behind
            tmpidx = index + 1;
            for(; tmpidx < _oriItemsLst.Count; tmpidx++)
            {
                if(String.Compare(orileftlst[tmpidx].BackupDate, item.BackupDate, true) == 0)
                {
                    if (orileftlst[tmpidx].Backuplocation != item.Backuplocation)
                    {
                        continue;
                    }

                    if (orileftlst[tmpidx].BackupType != item.BackupType)
                    {
                        continue;
                    }

                    _tempArray[tmpidx] = true;
                }
            }
            
            return result;
         }

        /// <summary>
        /// Returns the first position holding the same reference, or -1.
        /// </summary>
        private int findIndex(List<ISqlRestoreItem> itemlst , ISqlRestoreItem item)
        {
            int iIndex = -1;
            int idx = 0;

            foreach(ISqlRestoreItem tmpitem in itemlst)
            {
                if(tmpitem == item)
                {
                    iIndex = idx;
                    break;
                }
                idx++;
            }

            return iIndex;

        }

        // <summary>
        // Clear all item lists and error messages
        // </summary>
        public void Clear()
        {
            _oriItemsLst.Clear();
            _outSelectItemsLst.Clear();
            _errorMesageList.Clear();
        }

        // <summary>
        // Clear the selection flags
        // </summary>
        public void ClearSelected()
        {
            // Assumes init has allocated the flag array.
            for (int i = 0; i < _oriItemsLst.Count; i++)
            {
                _tempArray[i] = false;
            }
        }

        // <summary>
        // Get the auto-selected items
        // </summary>
        public List<ISqlRestoreItem> GetOutItems()
        {
            return _outSelectItemsLst;
        }

        // <summary>
        // Get key of sort
        // </summary>
        public String GetItemSortKey(ISqlRestoreItem item)
        {
            // The sort key is the item's ObjectId.
            String sortkey = item.ObjectId;

            return sortkey;
        }
    }

}

#pragma warning restore 1591
