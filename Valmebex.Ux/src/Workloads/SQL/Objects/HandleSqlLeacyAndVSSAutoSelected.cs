/*
 * Works out which SQL restore items must be restored together when the user picks some of them.
 * Items are collected with AddOriItem. init then sorts them by server and database and records
 * each database's contiguous index range. AutoSelected marks the picks and the backups they depend
 * on in a flag array parallel to the sorted list, and GetOutItems returns the marked items.
 * SetPolicyType must come before AddOriItem, and init before AutoSelected, because the filter, the
 * flag array and every range index depend on that order.
 */
namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Capability.Contracts.Sql;

    public class HandleSqlLeacyAndVSSAutoSelected : IHandleAutoSelected
    {
        /// <summary>
        /// Holds the items in the order init sorted them. Every index in _finalItemList, _tempArray
        /// and each Range refers to this order, so the order must not change between init and
        /// AutoSelected.
        /// </summary>
        private List<ISqlRestoreItem> _OriItemsList;                                                // 原始的items列表，可以原始的数据为基准
        /// <summary>
        /// Pairs each item with its selected flag, in the same order as _OriItemsList; AutoSelected
        /// and ClearSelected rebuild it, and GetOutItems reads it.
        /// </summary>
        private List<KeyValuePair<ISqlRestoreItem, bool>> _finalItemList;                           // 最终数据列表
        /// <summary>
        /// Working flags set by the policy methods during one AutoSelected call; the array is
        /// allocated in init, so AutoSelected or ClearSelected(true) cannot run before init.
        /// </summary>
        private bool[] _tempArray;                                                                  // 临时结果数组
        /// <summary>
        /// Inclusive first and last index of each database's items; these ranges are valid only
        /// because the sort keeps equal keys adjacent.
        /// </summary>
        private Dictionary<string, Range> _dbNameRangeMap;                                          // 存储在_OriItemsList中以相同instanceName[db1] 为开始索引，结束索引
        private List<string> _errorMesageList;                                                      // 错误列表
        private bool _bFileGroupPolicy;                                                             // true:文件组; false:数据库

        public HandleSqlLeacyAndVSSAutoSelected()
        {
            _OriItemsList = new List<ISqlRestoreItem>();
            _finalItemList = new List<KeyValuePair<ISqlRestoreItem, bool>>();
            _errorMesageList = new List<string>();
            _dbNameRangeMap = new Dictionary<string, Range>();
            _bFileGroupPolicy = false;
        }
        /// <summary>
        /// Affects only items added afterwards, because AddOriItem filters when an item is added;
        /// AutoSelected also reads this flag to choose between the two policies.
        /// </summary>
        public void SetPolicyType(Boolean bFileGroupPolicy)
        {
            _bFileGroupPolicy = bFileGroupPolicy;
        }
        /*
         * Name :AddOriItem
         * Desc :用sqlrestoreitems去初始化数据
         * Input :sqlrestoreitems
         * Output:none
         */
        public void AddOriItem(ISqlRestoreItem item)
        {
            // Under the file-group policy, non-legacy items are dropped here and never take part
            // in selection or output.
            if (_bFileGroupPolicy)
            {
                if (item.BackupMethod == TDPBackupMethod.BM_LEGACY)
                {
                    _OriItemsList.Add(item);
                }
            }
            else
            {
                _OriItemsList.Add(item);
            }

        }
        /// <summary>
        /// Returns -1 when no items were added, but still builds empty structures. It does not
        /// clear _finalItemList or the range map first, so Clear must run before any repeat call.
        /// </summary>
        public int init()
        {
            int nRet = 0;
            if (_OriItemsList.Count <= 0)
            {
                nRet = -1;
            }
            _tempArray = new bool[_OriItemsList.Count];
            for (int i = 0; i < _OriItemsList.Count; i++)
            {
                _tempArray[i] = false;
            }
            // 使用数组排序
            Sort(ref _OriItemsList);
            int nPos = 0;
            foreach (ISqlRestoreItem item in _OriItemsList)
            {
                KeyValuePair<ISqlRestoreItem, bool> pair = new KeyValuePair<ISqlRestoreItem, bool>(item, false);
                _finalItemList.Add(pair);
                // Example: sorted keys A, A, B give A a range of 0 to 1 and B a range of 2 to 2;
                // each repeat of a key only moves that key's end index forward.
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
                            nRet = -1;
                            break;
                        }
                    }
                    else
                    {
                        nRet = -1;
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
            return nRet;
        }
        public void Sort(ref List<ISqlRestoreItem> itemlst)
        {
            itemlst.Sort(SortLegacyRestoreItem);
        }
        /// <summary>
        /// Orders first by server and database, ignoring case, then by a date text: BackupDate, or
        /// for legacy items the part of ObjectId before the first backslash. These are compared as
        /// text, so the order is chronological only if the strings sort that way.
        /// </summary>
        private static int SortLegacyRestoreItem(ISqlRestoreItem restoreItemA, ISqlRestoreItem restoreItemB)
        {
            int retDb = String.Compare(GetItemSortKey(restoreItemA), GetItemSortKey(restoreItemB), true);
            if (retDb == 0)
            {
                string restoresqlA = restoreItemA.BackupDate;
                string restoresqlB = restoreItemB.BackupDate;
                if (restoreItemA.BackupMethod == TDPBackupMethod.BM_LEGACY)
                {
                    restoresqlA = restoreItemA.ObjectId.Split(new Char[] { '\\' })[0];
                }
                if (restoreItemB.BackupMethod == TDPBackupMethod.BM_LEGACY)
                {
                    restoresqlB = restoreItemB.ObjectId.Split(new Char[] { '\\' })[0];
                }
                retDb = String.Compare(restoresqlA, restoresqlB, true);
            }
            return retDb;
        }
        /// <summary>
        /// Sorts a list of item and flag pairs with the same ordering as the item sort.
        /// </summary>
        public void Sort(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst)
        {
            pairlst.Sort((firstpair, nextpair) =>
            {
                return SortLegacyRestoreItem(firstpair.Key, nextpair.Key);
            });
        }
        /// <summary>
        /// Resets every flag, then applies the active policy to each selected item in turn. Flags
        /// set for one item stay unless a later item's policy resets its database range. nResult is
        /// overwritten for each item, so only the last item's status decides whether the flags are
        /// copied out. On a nonzero status every flag stays false and GetOutItems returns nothing.
        /// Selected items must be the same instances that were added, because findIndex compares
        /// references.
        /// </summary>
        public int AutoSelected(List<ISqlRestoreItem> selectedItems)
        {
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
                foreach (ISqlRestoreItem item in selectedItems)
                {
                    if (_bFileGroupPolicy)
                    {
                        nResult = AutoSelectedPolicyForFileGroup(item);
                    }
                    else
                    {
                        nResult = AutoSelectedPolicy(item);
                    }
                }
            }
            if (nResult == 0)
            {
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
        /// <summary>
        /// File-group policy: a full, group, file or differential pick brings in every later
        /// file-group log of its database, and a file-group log pick brings in its nearest base
        /// backup and the file-group logs between that base and the pick. Other backup types mark
        /// nothing and still return 0.
        /// </summary>
        private int AutoSelectedPolicyForFileGroup(ISqlRestoreItem item)
        {
            int nResult = 0;
            int nFindIndex = findIndex(_finalItemList, item);
            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
            {
                return -1;
            }
            KeyValuePair<ISqlRestoreItem, bool>[] pairlst = _finalItemList.ToArray();
            switch (item.BackupType)
            {
                // 完整，组，文件，增量备份
                case TDPBackupType.BT_FULL:
                case TDPBackupType.BT_GROUP:
                case TDPBackupType.BT_FILE:
                case TDPBackupType.BT_DIFF:
                    // Example: a range from 0 to 4 with FULL, FGLOG, DIFF, FGLOG, FGLOG; picking
                    // the DIFF at 2 marks 2, 3 and 4.
                    for (int i = nFindIndex; i <= range.nEndIndex; i++)
                    {
                        if (pairlst[i].Key.BackupType == TDPBackupType.BT_FILEGROUPLOG)
                        {
                            _tempArray[i] = true;
                        }
                    }
                    _tempArray[nFindIndex] = true;
                    break;
                // 文件组日志
                case TDPBackupType.BT_FILEGROUPLOG:
                    {
                        // Starts at the range start and is never -1 here. If no base backup is
                        // found, the database's first item is marked, whatever its type.
                        int nPreFirstIndex = range.nBeginIndex; //最早可选择位置，最小位置
                        // The scan starts at the picked log, which cannot match, and walks
                        // backward. In the same example, picking the log at 3 stops at the DIFF at
                        // 2 and marks 2 and 3; picking 1 marks 0 and 1.
                        for (int i = nFindIndex; i >= range.nBeginIndex; i--)
                        {
                            if (pairlst[i].Key.BackupType == TDPBackupType.BT_FULL || pairlst[i].Key.BackupType == TDPBackupType.BT_FILE
                                || pairlst[i].Key.BackupType == TDPBackupType.BT_DIFF || pairlst[i].Key.BackupType == TDPBackupType.BT_GROUP)
                            {
                                nPreFirstIndex = i;
                                break;
                            }
                        }
                        if (nPreFirstIndex != -1)
                        {
                            _tempArray[nPreFirstIndex] = true;
                            for (int i = nPreFirstIndex; i <= nFindIndex; i++)
                            {
                                if (pairlst[i].Key.BackupType == TDPBackupType.BT_FILEGROUPLOG)
                                {
                                    _tempArray[i] = true;
                                }
                            }
                        }
                        break;
                    }
            }
            return nResult;
        }
        /// <summary>
        /// Database policy: a full or file-group pick clears the rest of its database and keeps
        /// only itself, so among several such picks in one database the last one wins.
        /// </summary>
        private int AutoSelectedPolicy(ISqlRestoreItem item)
        {
            int nResult = 0;

            int nFindIndex = findIndex(_finalItemList, item);
            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
            {
                return -1;
            }

            KeyValuePair<ISqlRestoreItem, bool>[] pairlst = _finalItemList.ToArray();
            TDPBackupType restoreBackupType = item.BackupType;
            switch (restoreBackupType)
            {
                case TDPBackupType.BT_FULL: // 完整备份：将索引之外设置为false
                case TDPBackupType.BT_FILEGROUP:
                    for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                    {
                        if (i == nFindIndex)
                        {
                            _tempArray[i] = true;
                        }
                        else
                        {
                            _tempArray[i] = false;
                        }
                    }
                    break;
                case TDPBackupType.BT_LOG:
                    {
                        TDPBackupType[] types = new TDPBackupType[] { TDPBackupType.BT_FULL, TDPBackupType.BT_FILEGROUP };
                        // Example: FULL at 0, LOG at 1, LOG at 2; picking 2 marks 0 and 2 and
                        // clears 1, so only the nearest base and the picked log remain.
                        int nPreFirstIndex = findPreFirstBackup(_finalItemList, nFindIndex, types);
                        if (nPreFirstIndex == -1)
                        {
                            // With no base backup, only the log is marked and the range is not
                            // cleared, so earlier picks in that database stay marked.
                            _tempArray[nFindIndex] = true;
                            return 0;
                        }
                        else
                        {
                            for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                            {
                                if (i == nFindIndex || i == nPreFirstIndex)
                                {
                                    _tempArray[i] = true;
                                }
                                else
                                {
                                    _tempArray[i] = false;
                                }
                            }
                        }
                        break;
                    }
                case TDPBackupType.BT_FILEGROUPLOG:
                    {
                        // Example: FULL at 0, FGLOG at 1, LOG at 2, FGLOG at 3, FGLOG at 4.
                        // Picking 4 gives base 0, last log 2 and start 2, so it marks file-group
                        // logs 3 and 4 plus 0 and 2; file-group log 1 is cleared.
                        TDPBackupType[] types = new TDPBackupType[] { TDPBackupType.BT_FULL, TDPBackupType.BT_FILEGROUP };
                        int nPreFirstIndex = 0; //存储最近的完整备份，或者文件组备份
                        int nPreFirstIndexFileGroup = 0; //存储最近的日志备份
                        int nPreFirstIndexfinal = 0;    //最终第一个需要选择的备份位置
                        nPreFirstIndex = findPreFirstBackup(_finalItemList, nFindIndex, types);
                        if (nPreFirstIndex == -1)
                        {
                            _tempArray[nFindIndex] = true;
                            return 0;
                        }
                        nPreFirstIndexFileGroup = findPreFirstBackup(_finalItemList, nFindIndex, new TDPBackupType[] { TDPBackupType.BT_LOG });
                        nPreFirstIndexfinal = nPreFirstIndex;
                        // A log that is later than the base moves the start forward, so file-group
                        // logs older than that log are left out.
                        if (nPreFirstIndexFileGroup != -1 && nPreFirstIndexFileGroup > nPreFirstIndex)
                        {
                            nPreFirstIndexfinal = nPreFirstIndexFileGroup;
                        }
                        for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                        {
                            if ((i >= nPreFirstIndexfinal) && (i <= nFindIndex) && pairlst[i].Key.BackupType == TDPBackupType.BT_FILEGROUPLOG)
                            {
                                _tempArray[i] = true;
                            }
                            else
                            {
                                _tempArray[i] = false;
                            }
                        }
                        if (nPreFirstIndex != -1)
                        {
                            _tempArray[nPreFirstIndex] = true;
                        }
                        if (nPreFirstIndexFileGroup != -1 && nPreFirstIndexFileGroup > nPreFirstIndex)
                        {
                            _tempArray[nPreFirstIndexFileGroup] = true;
                        }
                        break;
                    }
            }

            return nResult;
        }
        /*
         * Name :findIndex
         * Desc :根据pairlst找到item的位置
         * Input :pairlst,item
         * Output:
         * Return:-1找不到
        */
        private int findIndex(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst, ISqlRestoreItem item)
        {
            // Searches linearly by reference and returns -1 when the item is absent.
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
        /*
         * Name :findPreFirstBackup
         * Desc :不包括自身，最近的restoretype类型之一的编号，list[nIndex].instancename == list[index].instancename 
         * Input :pairlst,sqlrestoreitem
         * Output:
         * Return:-1找不到，类型之一的备份的编号
        */
        private int findPreFirstBackup(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst, int nIndex, TDPBackupType[] types)
        {
            // Walks backward from nIndex itself, so the item at nIndex is also checked, down to
            // its database's first index. It returns the first position whose type is in types, or
            // -1. The range comes from _finalItemList while the types come from pairlst; every
            // caller passes _finalItemList, so the two agree.
            int nRetIndex = -1;
            int nResult = 0;
            KeyValuePair<ISqlRestoreItem, bool>[] pairlst2 = pairlst.ToArray();
            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(_finalItemList[nIndex].Key), out range))
            {
                nResult = -1;
            }
            if (nResult == 0)
            {

                for (int i = nIndex; i >= range.nBeginIndex; i--)
                {
                    foreach (TDPBackupType type in types)
                    {
                        if (pairlst2[i].Key.BackupType == type)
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
        /// <summary>
        /// With true, rebuilds all pairs as unselected and resets the flags; with false,
        /// _finalItemList stays empty, so GetOutItems returns nothing until the next AutoSelected.
        /// </summary>
        public void ClearSelected(bool initFinalitems)
        {
            _finalItemList.Clear();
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
        /// <summary>
        /// Empties the items, pairs, messages and ranges, but keeps the policy and the old flag
        /// array; init must run again before AutoSelected.
        /// </summary>
        public void Clear()
        {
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
            // Builds a new list on each call, holding the selected items in sorted order.
            List<ISqlRestoreItem> outList = new List<ISqlRestoreItem>();
            List<KeyValuePair<ISqlRestoreItem, bool>> passpairlst = _finalItemList.FindAll(x => x.Value == true);
            foreach (KeyValuePair<ISqlRestoreItem, bool> pair in passpairlst)
            {
                outList.Add(pair.Key);
            }
            return outList;
        }
        /// <summary>
        /// Returns the internal list itself, so changes the caller makes also change this handler's
        /// list.
        /// </summary>
        public List<string> GetErrorMessage()
        {
            return _errorMesageList;
        }
        /// <summary>
        /// Builds the server name, a backslash and the item name, for example S1\Db;
        /// OrderSqlRestoreItems uses the same key for its sort.
        /// </summary>
        public static string GetItemSortKey(ISqlRestoreItem item)
        {
            StringBuilder key = new StringBuilder();
            key.Append(item.SqlServerName);
            key.Append("\\");
            key.Append(item.Name);
            return key.ToString();
        }
        /// <summary>
        /// Inclusive indexes into the sorted list; both are -1 until init sets them.
        /// </summary>
        public class Range
        {
            public int nBeginIndex;
            public int nEndIndex;
            public Range()
            {
                nBeginIndex = -1;
                nEndIndex = -1;
            }
        }
    }
}
