/*
 * Drives two auto-selection handlers for SQL restore items: a legacy-and-VSS handler that receives
 * every item, and a VSS handler that receives only VSS-method items. AddOriItems feeds both
 * handlers and init prepares both. AutoSelected runs the legacy-and-VSS handler first and passes
 * its VSS-method picks on to the VSS handler; GetAutoPolicyItems then merges the two outputs.
 * Static helpers sort restore lists and reject lists that mix legacy and VSS full backups.
 */
namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using Capability.Contracts.Sql;

    public class OrderSqlRestoreItems
    {
        private HandleSqlVSSAutoSelected _handleSqlVSS;
        private HandleSqlLeacyAndVSSAutoSelected _handleSqlLegyVSS;

        public OrderSqlRestoreItems()
        {
            _handleSqlLegyVSS = new HandleSqlLeacyAndVSSAutoSelected();
            _handleSqlVSS = new HandleSqlVSSAutoSelected();
        }
        public void AddOriItems(ISqlRestoreItem item)
        {
            // VSS backup and VSS copy-full items also go to the VSS handler; every item is offered
            // to the other handler, which under the file-group policy drops non-legacy items.
            if (item.BackupMethod == TDPBackupMethod.BM_VSS_BACKUP || item.BackupMethod == TDPBackupMethod.BM_VSS_COPY_FULL)
            {
                _handleSqlVSS.AddOriItems(item);
            }
            _handleSqlLegyVSS.AddOriItem(item);
        }
        /// <summary>
        /// Must be called before AddOriItems, because the filter is applied when items are added.
        /// </summary>
        public void setLegacyPolicyType(bool bGroupFilePolicy)
        {
            _handleSqlLegyVSS.SetPolicyType(bGroupFilePolicy);
        }
        /* 
         * Name : init() 
         * Desc : 使数据有序，分类
         * Input :
         * Output:
         * Return:
        */
        public int init()
        {
            // Both handlers are always initialised, and the result is 0 when either one succeeds,
            // so one empty side does not fail the whole call.
            int legacyResult = _handleSqlLegyVSS.init();
            int vssResult = _handleSqlVSS.init();
            if (vssResult == 0 || legacyResult == 0)
            {
                return 0;
            }
            return -1;
        }
        public void ClearSelected(bool initFinalitems)
        {
            _handleSqlLegyVSS.ClearSelected(initFinalitems);
            _handleSqlVSS.ClearSelected();
        }
        public void Clear()
        {
            _handleSqlLegyVSS.Clear();
            _handleSqlVSS.Clear();
        }
        /// <summary>
        /// Every selected item goes to the legacy-and-VSS handler. VSS-method picks also go to the
        /// VSS handler, together with any VSS-method items the first handler chose as
        /// prerequisites.
        /// </summary>
        public int AutoSelected(List<ISqlRestoreItem> selectedItems)
        {
            int nResult = 0;
            List<ISqlRestoreItem> restoreLegacyItems = new List<ISqlRestoreItem>();
            List<ISqlRestoreItem> restoreLegacyVssItems = new List<ISqlRestoreItem>();
            List<ISqlRestoreItem> LegacyOutputitems = new List<ISqlRestoreItem>();
            foreach (ISqlRestoreItem item in selectedItems)
            {
                restoreLegacyItems.Add(item);
                if (item.BackupMethod == TDPBackupMethod.BM_VSS_BACKUP || item.BackupMethod == TDPBackupMethod.BM_VSS_COPY_FULL)
                {
                    restoreLegacyVssItems.Add(item);
                }
            }
            if (nResult == 0)
            {
                nResult = _handleSqlLegyVSS.AutoSelected(restoreLegacyItems);
                LegacyOutputitems = _handleSqlLegyVSS.GetOutItems();
                foreach (ISqlRestoreItem item in LegacyOutputitems)
                {
                    // A VSS-method item chosen by the legacy-and-VSS handler is added for the VSS
                    // handler unless the same instance is already there, so no duplicates are
                    // passed on.
                    if (item.BackupMethod == TDPBackupMethod.BM_VSS_BACKUP || item.BackupMethod == TDPBackupMethod.BM_VSS_COPY_FULL)
                    {
                        List<ISqlRestoreItem> passpairlst = restoreLegacyVssItems.FindAll(delegate(ISqlRestoreItem vssitem)
                        {
                            if (vssitem == item)
                                return true;
                            else
                                return false;
                        }
                            );
                        if (passpairlst == null || passpairlst.Count == 0)
                        {
                            restoreLegacyVssItems.Add(item);
                        }
                    }
                }
            }

            // The VSS handler runs only when the legacy-and-VSS handler returned 0.
            if (nResult == 0)
            {
                nResult = _handleSqlVSS.AutoSelected(restoreLegacyVssItems);
            }
            return nResult;
        }
        /// <summary>
        /// Returns 0 with the legacy-and-VSS handler's output first, followed by the VSS handler's
        /// output.
        /// </summary>
        public int GetAutoPolicyItems(out List<ISqlRestoreItem> selectedlst)
        {
            int nResult = 0;
            selectedlst = new List<ISqlRestoreItem>();
            selectedlst.AddRange(_handleSqlLegyVSS.GetOutItems());
            selectedlst.AddRange(_handleSqlVSS.GetOutItems());
            return nResult;
        }
        /// <summary>
        /// Orders by server and database, then by Date. File-group items use BackupDate parsed by
        /// Convert.ToDateTime, which throws FormatException on text it cannot parse.
        /// </summary>
        public static int Sort(ref List<ISqlRestoreItem> restoreitems)
        {
            int nResult = OrderSelectedError.AUTOSELECTED_SUCCEED;
            restoreitems.Sort(SortRestoreItem);
            return nResult;
        }
        private static int SortRestoreItem(ISqlRestoreItem restoreItemA, ISqlRestoreItem restoreItemB)
        {
            int retDb = String.Compare(HandleSqlLeacyAndVSSAutoSelected.GetItemSortKey(restoreItemA), HandleSqlLeacyAndVSSAutoSelected.GetItemSortKey(restoreItemB), true);
            if (retDb == 0)
            {
                DateTime restoresqlA = restoreItemA.Date;
                DateTime restoresqlB = restoreItemB.Date;
                if (restoreItemA.BackupType == TDPBackupType.BT_FILEGROUP)
                {
                    restoresqlA = Convert.ToDateTime(restoreItemA.BackupDate);
                }
                if (restoreItemB.BackupType == TDPBackupType.BT_FILEGROUP)
                {
                    restoresqlB = Convert.ToDateTime(restoreItemB.BackupDate);
                }
                retDb = DateTime.Compare(restoresqlA, restoresqlB);
            }
            return retDb;
        }
        public static int SortCombines(ref List<ISqlRestoreItem> restoreitems)
        {
            int nResult = OrderSelectedError.AUTOSELECTED_SUCCEED;
            restoreitems.Sort(SortRestoreCombineItems);
            return nResult;
        }
        /// <summary>
        /// Orders across databases by backup date text alone, ignoring case. getBackupDate returns
        /// null for other backup methods, and String.Compare places null before any string.
        /// </summary>
        private static int SortRestoreCombineItems(ISqlRestoreItem restoreItemA, ISqlRestoreItem restoreItemB)
        {
            int retDb = String.Compare(getBackupDate(restoreItemA), getBackupDate(restoreItemB), true);
            return retDb;
        }
        public static string getBackupDate(ISqlRestoreItem item)
        {
            string sqlbackupdate = null;
            if (item.BackupMethod == TDPBackupMethod.BM_VSS_BACKUP || item.BackupMethod == TDPBackupMethod.BM_VSS_COPY_FULL)
            {
                sqlbackupdate = item.BackupDate;
            }
            else if (item.BackupMethod == TDPBackupMethod.BM_LEGACY)
            {
                // For legacy items, the date is the part of ObjectId before the first backslash.
                sqlbackupdate = item.ObjectId.Split(new Char[] { '\\' })[0];
            }
            return sqlbackupdate;
        }
        /// <summary>
        /// Returns AUTOSELECTED_FULLVSSANDLEGCY when the list holds both legacy and VSS full or
        /// file-group backups; an empty list succeeds.
        /// </summary>
        public static int CheckValidOperation(List<ISqlRestoreItem> itemslst)
        {
            int nResult = OrderSelectedError.AUTOSELECTED_SUCCEED;
            if (CheckFullVSSAndLegcy(itemslst) == false)
            {
                nResult = OrderSelectedError.AUTOSELECTED_FULLVSSANDLEGCY;
            }
           
            return nResult;
        }
        /// <summary>
        /// Returns false as soon as both a legacy and a VSS full or file-group item have been seen,
        /// whichever comes first.
        /// </summary>
        private static bool CheckFullVSSAndLegcy(List<ISqlRestoreItem> itemslst)
        {
            
            bool isLegacyFull = false;
            bool isVssFull = false;
            foreach (ISqlRestoreItem item in itemslst)
            {
                if (item.BackupType == TDPBackupType.BT_FULL || item.BackupType == TDPBackupType.BT_FILEGROUP )
                {
                    if (item.BackupMethod == TDPBackupMethod.BM_VSS_BACKUP || item.BackupMethod == TDPBackupMethod.BM_VSS_COPY_FULL)
                    {
                        isVssFull = true;
                    }
                    else if (item.BackupMethod == TDPBackupMethod.BM_LEGACY)
                    {
                        isLegacyFull = true;
                    }
                }
                if (isLegacyFull)
                {
                    if (isVssFull)
                    {
                        return false;
                    }
                }
                
            }
            return true;
        }
        public static string GetErrorMessage(int nErrorCode)
        {
            return "";
        }
        /// <summary>
        /// Returns only the legacy-and-VSS handler's selection.
        /// </summary>
        public List<ISqlRestoreItem> GetLegacyOutItem()
        {
            return _handleSqlLegyVSS.GetOutItems();
        }
        /// <summary>
        /// Returns only the VSS handler's selection.
        /// </summary>
        public List<ISqlRestoreItem> GetVssOutItem()
        {
            return _handleSqlVSS.GetOutItems();
        }
    }
}
