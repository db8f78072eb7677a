/*
 * Works out which SQL backups must be restored together when some of them are picked. Items are
 * collected with AddOriItem, filtered by the policy set earlier through SetPolicyType. init then
 * sorts them by server\name key and backup date and records, for each key, the contiguous index
 * span it occupies. AutoSelected resets every flag and runs one of two policies for each picked
 * item; the policy marks the base backup and the logs that belong with it in a parallel bool
 * array. Those flags are then copied into the pair list that GetOutItems filters. The required
 * call order is SetPolicyType, AddOriItem, init, AutoSelected, then GetOutItems, and the sorted
 * list, flag array, pair list and span map all share the same indices.
 */
namespace Valmebex.Ux.Workloads.SQL.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Capability.Contracts.Sql;

    public class HandleSqlLegacyAndVssAutoSelect : IHandleAutoSelected
    {
        /// <summary>
        /// Holds the accepted items. After init it is sorted, and its indices match those of
        /// _tempArray and _finalItemList.
        /// </summary>
        private List<ISqlRestoreItem> _originalItemsList;
        private List<KeyValuePair<ISqlRestoreItem, bool>> _finalItemList;
        /// <summary>
        /// Holds one selection flag per sorted item. It is allocated by init, so AutoSelected and
        /// ClearSelected(true) need init to have run first.
        /// </summary>
        private bool[] _tempArray;
        /// <summary>
        /// Maps each GetItemSortKey value to the first and last index of its items in the sorted
        /// list.
        /// </summary>
        private Dictionary<String, Range> _dbNameRangeMap;
        private List<String> _errorMesageList;
        /// <summary>
        /// When true, only Filegroup backups are accepted, and the file-group policy is used for
        /// selection.
        /// </summary>
        private bool _bFileGroupPolicy;

        public HandleSqlLegacyAndVssAutoSelect()
        {
            _originalItemsList = new List<ISqlRestoreItem>();
            _finalItemList = new List<KeyValuePair<ISqlRestoreItem, bool>>();
            _errorMesageList = new List<string>();
            _dbNameRangeMap = new Dictionary<string, Range>();
            _bFileGroupPolicy = false;
        }

        /// <summary>
        /// Must be called before AddOriItem, because the filter is applied as each item is added,
        /// not later.
        /// </summary>
        public void SetPolicyType( bool bFileGroupPolicy )
        {
            _bFileGroupPolicy = bFileGroupPolicy;
        }

        public void AddOriItem( ISqlRestoreItem item )
        {
            if (_bFileGroupPolicy)
            {
                if(item.BackupMethod == TDPBackupMethod.Filegroup)
                    _originalItemsList.Add(item);
            }
            else
                _originalItemsList.Add(item);
        }

        /// <summary>
        /// Returns -1 when no items were added, but still builds the empty structures. It also
        /// returns -1 if a key maps to a null span. _finalItemList is appended to here, not
        /// cleared.
        /// </summary>
        public int init()
        {
            int ret = 0;
            if (_originalItemsList.Count <= 0)
                ret = -1;

            _tempArray = new bool[_originalItemsList.Count];
            for (int i = 0; i < _originalItemsList.Count; i++)
            {
                _tempArray[i] = false;
            }

            // Sorting first makes all items with the same key adjacent, so a key's span can grow
            // just by moving its end index.
            Sort(ref _originalItemsList);

            int nIndex = 0;
            foreach (ISqlRestoreItem item in _originalItemsList)
            {
                KeyValuePair<ISqlRestoreItem, bool> PairBool = new KeyValuePair<ISqlRestoreItem, bool>(item, false);
                _finalItemList.Add(PairBool);
                
                // Example: sorted keys A, A, B give A the span 0..1 and B the span 2..2.
                if (_dbNameRangeMap.ContainsKey(GetItemSortKey(item)))
                {
                    Range range = null;
                    if (_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
                    {
                        if (range != null)
                        {
                            range.nEndIndex = nIndex;
                            nIndex++;
                            continue;
                        }
                        else
                        {
                            ret = -1;
                            break;
                        }
                    }
                    else
                    {
                        ret = -1;
                        break;
                    }
                }
                else
                {
                    Range range = new Range();
                    range.nBeginIndex = nIndex;
                    range.nEndIndex = nIndex;
                    _dbNameRangeMap.Add(GetItemSortKey(item), range);
                }

                nIndex++;
            }
            return ret;
        }

        public void Sort( ref List<ISqlRestoreItem> itemlst )
        {
            itemlst.Sort(new Comparison<ISqlRestoreItem>(SortLegacyRestoreItem));
        }

        /// <summary>
        /// Orders by key ignoring case, then by BackupDate as text. For Filegroup items, the text
        /// of ObjectId before its first backslash is used instead of BackupDate. Dates are compared
        /// as strings, so their order follows their text, not parsed values.
        /// </summary>
        private static int SortLegacyRestoreItem(ISqlRestoreItem restoreItemA, ISqlRestoreItem restoreItemB)
        {
            int rc = System.String.Compare(GetItemSortKey(restoreItemA), GetItemSortKey(restoreItemB), true);

            if (rc == 0)
            {
                String dateA = restoreItemA.BackupDate;
                String dateB = restoreItemB.BackupDate;
                if (restoreItemA.BackupMethod == TDPBackupMethod.Filegroup)
                {
                    dateA = restoreItemA.ObjectId.Split(@"\".ToCharArray())[0];
                }
                if (restoreItemB.BackupMethod == TDPBackupMethod.Filegroup)
                {
                    dateB = restoreItemB.ObjectId.Split(@"\".ToCharArray())[0];
                }

                rc = System.String.Compare(dateA, dateB, true);
            }

            return rc;
        }

        /// <summary>
        /// Sorts a pair list by its items, using the same ordering that init uses.
        /// </summary>
        public void Sort( List<KeyValuePair<ISqlRestoreItem, bool>> pairlst )
        {
            pairlst.Sort((firstpair, nextpair) =>
            {
                return SortLegacyRestoreItem(firstpair.Key, nextpair.Key);
            });
        }

        /// <summary>
        /// Flags build up across the selected items, except where a policy clears a key's span. ret
        /// is overwritten for each item, so only the last policy result decides the outcome. On a
        /// nonzero result, _finalItemList is left with every flag false.
        /// </summary>
        public int AutoSelected( List<ISqlRestoreItem> selectedItems )
        {
            int ret = 0;

            _finalItemList.Clear();
            int index = 0;
            // Resetting here discards any selection left from an earlier call.
            foreach (ISqlRestoreItem item in _originalItemsList)
            {
                KeyValuePair<ISqlRestoreItem, bool> PairBool = new KeyValuePair<ISqlRestoreItem, bool>(item, false);
                _finalItemList.Add(PairBool);
                _tempArray[index++] = false;
            }

            if (ret == 0)
            {
                foreach (ISqlRestoreItem item in selectedItems)
                {
                    if (_bFileGroupPolicy)
                    {
                        ret = AutoSelectedPolicyForFileGroup(item);
                    }
                    else
                    {
                        ret = AutoSelectedPolicy(item);
                    }
                }
            }

            if (ret == 0)
            {
                _finalItemList.Clear();
                index = 0;
                // Copies the computed flags back into the pair list in the same sorted order.
                foreach (ISqlRestoreItem item in _originalItemsList)
                {
                    KeyValuePair<ISqlRestoreItem, bool> PairBool = new KeyValuePair<ISqlRestoreItem, bool>(item, _tempArray[index++]);
                    _finalItemList.Add(PairBool);
                }
            }

            return ret;
        }

        /// <summary>
        /// Finds the item by reference identity, so it must be one of the instances that were
        /// added.
        /// </summary>
        private int AutoSelectedPolicyForFileGroup(ISqlRestoreItem item)
        {
            int ret = 0;
            int nIndex = findIndex(_finalItemList, item);

            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
                return -1;

            KeyValuePair<ISqlRestoreItem, bool>[] pairArr = _finalItemList.ToArray();

            switch (item.BackupType)
            {
                // A base backup pulls in every TransactionLog from itself to the end of its key's
                // span, even past later base backups.
                case TDPBackupType.Full:
                case TDPBackupType.DifferentialFull:
                case TDPBackupType.DifferentialSnapshot:
                case TDPBackupType.Snapshot:
                    for (int i = nIndex; i <= range.nEndIndex; i++ )
                    {
                        if (pairArr[i].Key.BackupType == TDPBackupType.TransactionLog)
                        {
                            _tempArray[i] = true;
                            continue;
                        }
                    }
                    _tempArray[nIndex] = true;
                    break;

                case TDPBackupType.TransactionLog:
                    {
                        // Walks back from the picked log to the nearest base backup; if none is
                        // found, preIndex stays at the span start. Example: span 4..8 holds Full,
                        // Log, DifferentialFull, Log, Log. Picking the log at 8 stops at 6 and
                        // marks 6, 7 and 8.
                        int preIndex = range.nBeginIndex;
                        for (int i = nIndex; i >= range.nBeginIndex; i--)
                        {
                            if (pairArr[i].Key.BackupType == TDPBackupType.Full ||
                                pairArr[i].Key.BackupType == TDPBackupType.DifferentialSnapshot ||
                                pairArr[i].Key.BackupType == TDPBackupType.DifferentialFull ||
                                pairArr[i].Key.BackupType == TDPBackupType.Snapshot)
                            {
                                preIndex = i;
                                break;
                            }
                        }

                        if (preIndex != -1)
                        {
                            _tempArray[preIndex] = true;
                            // [-------pre----cur----]
                            for (int i = preIndex; i <= nIndex; i++)
                            {
                                if (pairArr[i].Key.BackupType == TDPBackupType.TransactionLog)
                                    _tempArray[i] = true;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// In the non-file-group policy, a full backup stands alone. A StartTransactionLog item is
        /// paired with the nearest earlier match from findPreFirstBackup. A log takes that match,
        /// plus a later StartTransactionLog item if there is one, plus every log between that point
        /// and itself.
        /// </summary>
        private int AutoSelectedPolicy(ISqlRestoreItem item)
        {
            int ret = 0;
            int nIndex = findIndex(_finalItemList, item);

            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(item), out range))
                return -1;

            KeyValuePair<ISqlRestoreItem, bool>[] pairArr = _finalItemList.ToArray();

            switch (item.BackupType)
            {
                // Selecting a full clears every other flag in its span, undoing earlier selections
                // for the same key.
                case TDPBackupType.Full:
                case TDPBackupType.VssFull:
                    for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                    {
                        if (i == nIndex)
                        {
                            _tempArray[i] = true;
                            continue;
                        }
                        _tempArray[i] = false;
                    }
                    break;

                case TDPBackupType.StartTransactionLog:
                    {
                        // Slot 0 keeps the enum's default value, so the search matches either
                        // VssFull or that default type.
                        TDPBackupType[] types = new TDPBackupType[2];
                        types[1] = TDPBackupType.VssFull;
                        int lastFull = findPreFirstBackup(_finalItemList, nIndex, types);
                        // With no match, only the item itself is flagged, and the span's other
                        // flags are left as they were.
                        if (lastFull == -1)
                        {
                            _tempArray[nIndex] = true;
                            return 0;
                        }

                        for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                        {
                            if (i == nIndex || i == lastFull)
                            {
                                _tempArray[i] = true;
                                continue;
                            }
                            _tempArray[i] = false;
                        }
                    }
                    break;

                case TDPBackupType.TransactionLog:
                    {
                        TDPBackupType[] types = new TDPBackupType[2];
                        types[1] = TDPBackupType.VssFull;
                        int lastFull = findPreFirstBackup(_finalItemList, nIndex, types);
                        if (lastFull == -1)
                        {
                            _tempArray[nIndex] = true;
                            return 0;
                        }

                        // Example: span 0..5 holds VssFull, Log, StartTransactionLog, Log, Log,
                        // Log. Picking the log at 4, with the VssFull at 0 as lastFull, gives
                        // lastDiff 2 and maxindex 2, and flags 0, 2, 3 and 4.
                        int lastDiff = findPreFirstBackup(_finalItemList, nIndex, new TDPBackupType[] { TDPBackupType.StartTransactionLog });
                        int maxindex = lastFull;
                        if (lastDiff != -1 && lastDiff > lastFull)
                            maxindex = lastDiff;
                        
                        for (int i = range.nBeginIndex; i <= range.nEndIndex; i++)
                        {
                            if (i >= maxindex && i <= nIndex && pairArr[i].Key.BackupType == TDPBackupType.TransactionLog)
                            {
                                _tempArray[i] = true;
                                continue;
                            }

                            _tempArray[i] = false;
                        }

                        if (lastFull != -1)
                            _tempArray[lastFull] = true;

                        if (lastDiff != -1 && lastDiff > lastFull)
                            _tempArray[lastDiff] = true;
                    }
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Compares with ==, which on an interface type is reference equality. Returns -1 when the
        /// item is absent.
        /// </summary>
        private int findIndex(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst, ISqlRestoreItem item)
        {
            int ret = -1;

            KeyValuePair<ISqlRestoreItem, bool>[] pairArr = pairlst.ToArray();
            for (int i = 0; i < pairlst.Count; i++)
            {
                if (pairArr[i].Key == item)
                {
                    ret = i;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Searches backward from nIndex, including nIndex itself, to the span start for the first
        /// item whose type is in types. Returns -1 if there is no match or the key has no span. The
        /// key is taken from _finalItemList, not from pairlst.
        /// </summary>
        private int findPreFirstBackup(List<KeyValuePair<ISqlRestoreItem, bool>> pairlst, int nIndex, TDPBackupType[] types)
        {
            int ret = -1;
            int nInRange = 0;
            KeyValuePair<ISqlRestoreItem, bool>[] pairArr = pairlst.ToArray();

            Range range = null;
            if (!_dbNameRangeMap.TryGetValue(GetItemSortKey(_finalItemList[nIndex].Key), out range))
            {
                nInRange = -1;
            }

            if (nInRange == 0)
            {
                for (int i = nIndex; i >= range.nBeginIndex; i--)
                {
                    foreach (TDPBackupType type in types)
                    {
                        if (pairArr[i].Key.BackupType == type)
                        {
                            ret = i;
                            break;
                        }
                    }

                    if (ret != -1)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// With false, the pair list stays empty and _tempArray is left untouched. GetOutItems then
        /// returns nothing until AutoSelected or ClearSelected(true) rebuilds the list.
        /// </summary>
        public void ClearSelected( bool initFinalitems )
        {
            _finalItemList.Clear();

            if (initFinalitems) 
            {
                int index = 0;
                foreach (ISqlRestoreItem item in _originalItemsList)
                {
                    _tempArray[index++] = false;
                    KeyValuePair<ISqlRestoreItem, bool> PairBool = new KeyValuePair<ISqlRestoreItem, bool>(item, false);
                    _finalItemList.Add(PairBool);
                }
            }
        }

        /// <summary>
        /// Leaves the policy flag and _tempArray as they are, so init must run again after new
        /// items are added.
        /// </summary>
        public void Clear()
        {
            _originalItemsList.Clear();
            _finalItemList.Clear();
            _errorMesageList.Clear();
            _dbNameRangeMap.Clear();
        }

        /// <summary>
        /// Returns the flagged items in sorted order, not in the order they were picked.
        /// </summary>
        public List<ISqlRestoreItem> GetOutItems()
        {
            List<ISqlRestoreItem> selected = new List<ISqlRestoreItem>();

            List<KeyValuePair<ISqlRestoreItem, bool>> filterItems = _finalItemList.FindAll(delegate(KeyValuePair<ISqlRestoreItem, bool> x)
            {
                return x.Value;
            });

            foreach (KeyValuePair<ISqlRestoreItem, bool> pair in filterItems)
            {
                selected.Add(pair.Key);
            }

            return selected;
        }

        /// <summary>
        /// Returns the internal list itself, so any change the caller makes also changes this
        /// object.
        /// </summary>
        public List<string> GetErrorMessage()
        {
            return _errorMesageList;
        }

        /// <summary>
        /// Example: server SRV01 and database Sales give SRV01\Sales. Both sorting and the span map
        /// use this key.
        /// </summary>
        public static string GetItemSortKey(ISqlRestoreItem item)
        {
            StringBuilder subKeyBuilder = new StringBuilder();
            subKeyBuilder.Append(item.SqlServerName);
            subKeyBuilder.Append(@"\");
            subKeyBuilder.Append(item.Name);
            return subKeyBuilder.ToString();
        }

        /// <summary>
        /// A span of indices in the sorted list; -1 in both fields means it has not been set yet.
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
