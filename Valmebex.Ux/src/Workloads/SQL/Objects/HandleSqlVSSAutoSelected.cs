/*
 * Holds snapshot restore items and works out which other items must be restored with a selected
 * one. Callers add items with AddOriItems and then call init, which sorts them by server\name key
 * and backup date and records the first and last index of each key's run. AutoSelected resets the
 * marks in _tempArray and applies the policy to each selected item. It then copies the marks into
 * _finalItemList, which GetOutItems filters. init must run before AutoSelected or ClearSelected,
 * because _tempArray is created only there. Clear empties the lists and map so that items can be
 * added again before a new init.
 */
namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Capability.Contracts.Sql;

    /// <summary>
    /// Works like the legacy handler, but uses the backup method to pair snapshot full backups with
    /// their incrementals.
    /// </summary>
    public class HandleSqlVSSAutoSelected : IHandleAutoSelected
    {
        private List<ISqlRestoreItem> _OriItemsList;                                                // 原始的items列表，可以原始的数据为基准
        private List<KeyValuePair<ISqlRestoreItem, bool>> _finalItemList;                            // 最终数据列表
        private bool[] _tempArray;                                                                  // 临时结果数组
        /// <summary>
        /// Example: sorted keys A, A, B give A → {0, 1} and B → {2, 2}; this depends on sorting
        /// keeping each key's items next to each other.
        /// </summary>
        private Dictionary<string, Range> _dbNameRangeMap;                                           // 存储在_OriItemsList中以相同instanceName[db1] 为开始索引，结束索引
        private List<string> _errorMesageList;                                                      // 错误列表


        public HandleSqlVSSAutoSelected()
        {
            _OriItemsList = new List<ISqlRestoreItem>();
            _finalItemList = new List<KeyValuePair<ISqlRestoreItem, bool>>();
            _errorMesageList = new List<string>();
            _dbNameRangeMap = new Dictionary<string, Range>();
        }

        /*
         * Name :AddOriItems
         * Desc :初始化数据
         * Input :sqlrestoreitems
         * Output:none
         * Return:none
         */
        public void AddOriItems(ISqlRestoreItem item)
        {
            if (item.BackupMethod == TDPBackupMethod.BM_VSS_BACKUP || item.BackupMethod == TDPBackupMethod.BM_VSS_COPY_FULL || item.BackupMethod == TDPBackupMethod.BM_VSS_INCREMENTAL)
            {
                _OriItemsList.Add(item);
            }
        }

        public int init()
        {
            int nResult = OrderSelectedError.AUTOSELECTED_SUCCEED;
            // On no data the result is AUTOSELECTED_NODATA, but the empty array and map are still
            // built.
            if (_OriItemsList.Count <= 0)
            {
                nResult = OrderSelectedError.AUTOSELECTED_NODATA;
            }
            // Created only here and sized to the sorted list; every later method indexes it by the
            // same positions as _OriItemsList.
            _tempArray = new bool[_OriItemsList.Count];
            for (int i = 0; i < _OriItemsList.Count; i++)
            {
                _tempArray[i] = false;
            }
            // 使用数组排序
            Sort(ref _OriItemsList);
            // _finalItemList is appended to, not cleared, so Clear must run before init is called
            // again on the same handler.
            int nPos = 0;
            foreach (ISqlRestoreItem item in _OriItemsList)
            {
                KeyValuePair<ISqlRestoreItem, bool> pair = new KeyValuePair<ISqlRestoreItem, bool>(item, false);
                _finalItemList.Add(pair);
                // Sorting makes each key's items adjacent, so a key that is already present only
                // moves its end index to the current position.
                if (_dbNameRangeMap.ContainsKey(GetItemSortKey(item)))
                {
                    Range range = null;                   
                    if (_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
                    {
                        if (null != range)
                        {
                            range.nEndIndex = nPos;
                        }
                        else
                        {
                            nResult = OrderSelectedError.AUTOSELECTED_FALL;
                            break;
                        }
                    }
                    else
                    {
                        nResult = OrderSelectedError.AUTOSELECTED_FALL;
                        break;
                    }
                }
                else
                {
                    Range range = new Range();
                    range.nBeginIndex = nPos;
                    range.nEndIndex = nPos;
                    _dbNameRangeMap.Add(GetItemSortKey(item), range);
                }
                nPos++;
            }
            return nResult;
        }
        public void Sort(ref List<ISqlRestoreItem> itemlst)
        {
            // List.Sort isn't stable, so items with the same key and date can come out in either
            // order.
            itemlst.Sort(sortItems);
        }
        /// <summary>
        /// Backups of one database are ordered by parsed BackupDate, which throws when that text is
        /// not a date.
        /// </summary>
        private int sortItems(ISqlRestoreItem item1, ISqlRestoreItem item2)
        {
            // Keys compare ordinally without regard to case; for equal keys the parsed dates
            // decide, and a null date converts to DateTime.MinValue and sorts first.
            int ret = String.Compare(GetItemSortKey(item1), GetItemSortKey(item2), StringComparison.OrdinalIgnoreCase);
            if (ret == 0)
            {
                return DateTime.Compare(Convert.ToDateTime(item1.BackupDate), Convert.ToDateTime(item2.BackupDate));
            }
            return ret;
        }
        public int AutoSelected(List<ISqlRestoreItem> selectedItems)
        {
            // Every mark is reset before the selections are applied, so each call starts from an
            // empty selection.
            int nResult = 0;
            _finalItemList.Clear();
            int i = 0;
            foreach (ISqlRestoreItem oriItem in _OriItemsList)
            {
                KeyValuePair<ISqlRestoreItem, bool> pair = new KeyValuePair<ISqlRestoreItem, bool>(oriItem, false);
                _finalItemList.Add(pair);
                _tempArray[i++] = false;
            }
            if (nResult == 0)
            {
                // Policies are applied in list order, so a later selection in the same database
                // can clear marks set by an earlier one.
                foreach (ISqlRestoreItem item in selectedItems)
                {
                    nResult = AutoSelectedPolicy(item);
                }
            }
            if (nResult == 0)
            {
                // The marks are copied back into new pairs because KeyValuePair is immutable.
                _finalItemList.Clear();
                i = 0;
                foreach (ISqlRestoreItem oriItem in _OriItemsList)
                {
                    KeyValuePair<ISqlRestoreItem, bool> pair = new KeyValuePair<ISqlRestoreItem, bool>(oriItem, _tempArray[i++]);
                    _finalItemList.Add(pair);
                }
            }
            return nResult;
        }
        /*
         * Name :AutoSelectedPolicy
         * Desc :自动检索方式
         * Input :需要处理的索引
         * Output:
         * Return:
         */
        private int AutoSelectedPolicy(ISqlRestoreItem item)
        {
            int nResult = 0;

            // Matching is by reference, so the item must be one of the added objects; -1 would
            // make the indexing below throw.
            int nFindIndex = findIndex(_finalItemList, item);
            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
            {
                return OrderSelectedError.AUTOSELECTED_FALL;
            }

            // The array copy is only read, to learn each item's backup method.
            KeyValuePair<ISqlRestoreItem, bool>[] pairlst = _finalItemList.ToArray();
            TDPBackupMethod restoreBackupMethod = item.BackupMethod;
            switch (restoreBackupMethod)
            {
                //完整备份 VSS_BACKUP VSS_COPY_FULL
                case TDPBackupMethod.BM_VSS_COPY_FULL:
                case TDPBackupMethod.BM_VSS_BACKUP:
                    // A full backup clears every incremental in its database range; the selected
                    // full backup itself is marked.
                    for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                    {
                        if (pairlst[i].Key.BackupMethod == TDPBackupMethod.BM_VSS_INCREMENTAL)
                        {
                            if (nFindIndex == i)
                            {
                                _tempArray[i] = true;
                            }
                            else
                            {
                                _tempArray[i] = false;
                            }
                        }
                    }
                    _tempArray[nFindIndex] = true;
                    break;
                //增量备份 VSS_INCREMENTAL
                case TDPBackupMethod.BM_VSS_INCREMENTAL:
                    TDPBackupMethod[] types = new TDPBackupMethod[] { TDPBackupMethod.BM_VSS_BACKUP, TDPBackupMethod.BM_VSS_COPY_FULL };
                    // The search starts at the incremental itself, which never matches a full
                    // type, so the first hit is the nearest earlier full backup.
                    int nPreFirstIndex = findPreFirstBackup(_finalItemList, nFindIndex, types);
                    if (nPreFirstIndex == -1)
                    {
                        // With no earlier full backup only the incremental is marked, and other
                        // marks in the range stay unchanged.
                        _tempArray[nFindIndex] = true;
                    }
                    else
                    {
                        // Marks the base full backup and the incrementals from it up to the chosen
                        // one; all other items in the range are cleared.
                        for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                        {
                            if ((i >= nPreFirstIndex && i <= nFindIndex) && pairlst[i].Key.BackupMethod == TDPBackupMethod.BM_VSS_INCREMENTAL)
                            {
                                _tempArray[i] = true;
                            }
                            else
                            {
                                _tempArray[i] = false;
                            }
                        }
                        _tempArray[nPreFirstIndex] = true;
                    }
                    break;
            }

            return nResult;
        }
        private int findIndex(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst, ISqlRestoreItem item)
        {
            // Returns the first position holding the same object, or -1 when there is none.
            int nFind = -1;
            KeyValuePair<ISqlRestoreItem, bool>[] pairs = pairlst.ToArray();
            for (int i = 0; i < pairlst.Count; i++)
            {
                if (pairs[i].Key == item)
                {
                    nFind = i;
                    break;
                }
            }
            return nFind;
        }
        /// <summary>
        /// Searches backwards from nIndex, and the item at nIndex itself is included, within its
        /// database range; returns -1 when nothing matches.
        /// </summary>
        private int findPreFirstBackup(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst, int nIndex, TDPBackupMethod[] methods)
        {
            int nRetIndex = -1;
            int nResult = 0;
            KeyValuePair<ISqlRestoreItem, bool>[] pairlst2 = pairlst.ToArray();
            Range range = null;
            // The range comes from the key of the item at nIndex; a key that isn't in the map
            // leaves the result at -1.
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(_finalItemList[nIndex].Key), out range))
            {
                nResult = OrderSelectedError.AUTOSELECTED_FALL;
            }
            if (nResult == OrderSelectedError.AUTOSELECTED_SUCCEED)
            {

                // The search stops at the range's begin index, so a full backup of another
                // database is never chosen.
                for (int i = nIndex; i >= range.nBeginIndex; i--)
                {
                    foreach (TDPBackupMethod method in methods)
                    {
                        if (pairlst2[i].Key.BackupMethod == method)
                        {
                            nRetIndex = i;
                            break;
                        }
                    }
                    if (nRetIndex != -1)
                    {
                        break;
                    }
                }
            }
            return nRetIndex;
        }
        public void ClearSelected(bool initFinalitems = true)
        {
            _finalItemList.Clear();
            // With false the final list is just emptied, so GetOutItems returns nothing until
            // AutoSelected runs again.
            if (initFinalitems)
            {
                int nIndex = 0;
                foreach (ISqlRestoreItem item in _OriItemsList)
                {
                    _tempArray[nIndex++] = false;
                    KeyValuePair<ISqlRestoreItem, bool> pair = new KeyValuePair<ISqlRestoreItem, bool>(item, false);
                    _finalItemList.Add(pair);
                }
            }
        }
        public void Clear()
        {
            // _tempArray is left as it is; the next init creates it again for the new items.
            _OriItemsList.Clear();
            _finalItemList.Clear();
            _errorMesageList.Clear();
            _dbNameRangeMap.Clear();
        }
        /* 
         * Name : GetOutItems()
         * Desc : 返回最终的输出
         * Input :
         * Output:
         * Return:
        */
        public List<ISqlRestoreItem> GetOutItems()
        {
            // Marked items come out in sorted order, key first and then date.
            List<ISqlRestoreItem> outList = new List<ISqlRestoreItem>();

            foreach (KeyValuePair<ISqlRestoreItem, bool> pair in _finalItemList)
            {
                if (pair.Value == true)
                {
                    outList.Add(pair.Key);
                }
            }
            return outList;
        }
        public List<string> GetErrorMessage()
        {
            // Gives back the handler's own list, not a copy, so Clear empties what the caller
            // holds.
            return _errorMesageList;
        }
        public static string GetItemSortKey(ISqlRestoreItem item)
        {
            // Example: server SRV1 and name db1 give SRV1\db1; the same key serves for sorting and
            // for the range map.
            StringBuilder key = new StringBuilder();
            key.Append(item.SqlServerName);
            key.Append("\\");
            key.Append(item.Name);
            return key.ToString();
        }
        public class Range
        {
            public int nBeginIndex;
            public int nEndIndex;
            public Range()
            {
                // -1 means the range is not set; init always sets both indexes when it creates a
                // range.
                nBeginIndex = -1;
                nEndIndex = -1;
            }
        }
    }
}
