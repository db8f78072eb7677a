using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Ux.Workloads.SQL.Objects
{
    public class HandleSqlLegacyAutoSelected : IHandleAutoSelected
    {


        //=============================parameters of instance=============
        private List<Capability.Contracts.Sql.ISqlRestoreItem> _OriItemsList;
        private // flags which indicate whether Item is selected
        List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>> _finalItemList; 
        private List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>> _changedItemsList;
private bool[] _tempArray;
        //key is Database Name, Value is the range of this Database in _OriItemsList
        //like: if a database with name of d1 has 11 items and it begins from n in _OriItemsList
        // then the mapping between name and range is d1: <n, n+10>
        private Dictionary<string, Range> _dbNameRangeMap; 

        // original items mapped to their initial selection state
        private Dictionary<Capability.Contracts.Sql.ISqlRestoreItem, bool> _finalMap; 

        /// <summary>
        /// range of a database in the ordered item list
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
        private List<Capability.Contracts.Sql.ISqlRestoreItem> _preSelectedItemslst;
        private // the error message after execute
        List<String> _errorMesageList; 
        private bool _bFileGroupPolicy; 
        //========================================================================
        //===============================Constructor==============================
        public HandleSqlLegacyAutoSelected()
        {
            _OriItemsList = new List<Capability.Contracts.Sql.ISqlRestoreItem>();
            _changedItemsList = new List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>>();
            this._finalMap = new Dictionary<Capability.Contracts.Sql.ISqlRestoreItem, bool>();
            this._finalItemList = new List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>>();
            this._errorMesageList = new List<string>();
            this._preSelectedItemslst = new List<Capability.Contracts.Sql.ISqlRestoreItem>();
            this._dbNameRangeMap = new Dictionary<string, Range>();
            this._bFileGroupPolicy = false;
        }

        //=======================================================================
        //===============================method of instance======================
        public void SetPolicyType(Boolean bFileGroupPolicy)
        {
            this._bFileGroupPolicy = bFileGroupPolicy;
        }
        /// <summary>
        /// add original items
        /// </summary>
        /// <param name="item"></param>
        public void AddOriItem(Capability.Contracts.Sql.ISqlRestoreItem item)
        {
            this._OriItemsList.Add(item);
        }

        /// <summary>
        /// initialize after adding items
        /// </summary>
        /// <returns>0 succeed, otherwise fail</returns>
        public int init()
        {
            int nresult = 0;
            // An empty list still runs the rest of the method and returns -1; the arrays and maps
            // are simply left empty.
            if (_OriItemsList.Count <= 0)
            {
                nresult = -1;
            }
            // One flag per sorted item; index i here always refers to the same item as index i in
            // _OriItemsList and _finalItemList.
            this._tempArray = new bool[_OriItemsList.Count];
            for (int i = 0; i < _OriItemsList.Count; i++)
            {
                _tempArray[i] = false;
            }

            //Sort the ItemList
            Sort(ref _OriItemsList);

            int nCurrent = 0;
            foreach (Capability.Contracts.Sql.ISqlRestoreItem item in _OriItemsList)
            {
                // add the original items mapping which will be never changed
                this._finalMap.Add(item, false);
                //the pair in finalItemlst are aligned alround with
                // its corresponding pair in oldItemslst
                KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool> pair =
                    new KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>(item,false);

                this._finalItemList.Add(pair);

                // calculate the range of different database
                if (_dbNameRangeMap.ContainsKey(item.Name))
                {
                    Range temprange = null;
                    // This branch follows ContainsKey, so the lookup is expected to succeed; a
                    // failure or null range aborts with -1 and leaves later items unmapped.
                    if (_dbNameRangeMap.TryGetValue(item.Name,out temprange))
                    {
                        if(temprange != null)
                        {
                            // Items of one database are contiguous after sorting, so extending the
                            // end index is enough; e.g. a name first seen at 4 and last at 9 ends
                            // as <4, 9>.
                            temprange.nEndIndex = nCurrent;
                        }
                        else
                        {
                            nresult = -1;
                            break;
                        }
                    }
                    
                    else
                    {
                        nresult = -1;
                        break;
                    }                                                      
                }
                else
                {
                    // A single-item database gets begin and end both equal to its own index.
                    Range temprange = new Range();
                    temprange.nBeginIndex = nCurrent;
                    temprange.nEndIndex = nCurrent;
                    _dbNameRangeMap.Add(item.Name, temprange);
                }

                nCurrent++;
            }


            return nresult;
        }
        /// <summary>
        /// Sort Items by the DB name and date
        /// </summary>
        /// <param name="itemlst"></param>
        public void Sort(ref List<Capability.Contracts.Sql.ISqlRestoreItem> itemlst)
        {

            itemlst.Sort(SortLegacyRestoreItem);

        }

        /// <summary>
        /// Sort Items by DBName and the Date
        /// </summary>
        /// <param name="restoreItemA"></param>
        /// <param name="restoreItemB"></param>
        /// <returns></returns>
        private static int SortLegacyRestoreItem(Capability.Contracts.Sql.ISqlRestoreItem restoreItemA, Capability.Contracts.Sql.ISqlRestoreItem restoreItemB)
        {
            // Names compare case-insensitively, so "DB1" and "db1" sort together here, but the
            // range map keys on the exact name and would give them separate entries.
            int nresult = string.Compare(restoreItemA.Name, restoreItemB.Name, true);
            if (nresult == 0)
            {
                // Within one database, older backups come first, which the backward searches for a
                // preceding full or differential rely on.
                nresult = DateTime.Compare(restoreItemA.Date, restoreItemB.Date);

            }
            return nresult;
        }

        /// <summary>
        /// Sort pairs by the DB name and date of their items
        /// </summary>
        /// <param name="pairlst"></param>
        public void Sort(List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>> pairlst)
        {
            pairlst.Sort(delegate(KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool> firstpair,KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool> nextpair)
            {
                return SortLegacyRestoreItem(firstpair.Key, nextpair.Key);
            }
        );
        
           
        }

        /// <summary>
        /// the core method to auto-select items based selection from UI,
        /// changes will be applied to _OriItemslst finally
        /// </summary>
        /// <param name="selectedItems"></param>
        /// <returns></returns>
        public int AutoSelected(List<Capability.Contracts.Sql.ISqlRestoreItem> selectedItems)
        {           
            //1.Store the changed Items into _changedItemsList 
            int nresult = GetChangedItems(selectedItems);

            //2.if the changed Items are refreshed successfully
            if (nresult == 0)
            {
                // deal with items which changed selected situation, and get the new dict from the old dict
                foreach (KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool> pair in  _changedItemsList)
                {

                    //3.1 consider the events triggered by filegroup    
                    if (this._bFileGroupPolicy == true)
                    {
                        nresult = AutoSelectedPolicyForFileGroup(pair.Key, pair.Value);
                    }
                    //3.2 consider the event triggered by normaldb
                    else
                    {
                        // nresult is overwritten on every pass, so only the result of the last
                        // change decides whether the final list is rebuilt.
                        nresult = AutoSelectedPolicy(pair.Key, pair.Value);
                    }
                }

            }

            //4. renew finalList and preSelectedItemslst if everything runs smoothly
            if (nresult == 0)
            {
                // clear the finalList
                _finalItemList.Clear();
                _preSelectedItemslst.Clear();

                // add items back into finalList 
                int nCurrent = 0;
                foreach (Capability.Contracts.Sql.ISqlRestoreItem item in _OriItemsList)
                {
                    KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool> pair =
                      new KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>(item,_tempArray[nCurrent]);
                    _finalItemList.Add(pair);

                    //update the preSelectedItemslist again
                    // to store the newest ordered selected items
                    if (_tempArray[nCurrent++] == true)
                        this._preSelectedItemslst.Add(item);


                }
            }

            return nresult;

        }

        /// <summary>
        /// AutoSelected Policy for the select all related objects if the type of objects are file-group
        /// </summary>
        /// <param name="item"></param>
        /// <param name="bselected"></param>
        /// <returns></returns>
        private int AutoSelectedPolicyForFileGroup(Capability.Contracts.Sql.ISqlRestoreItem item, bool bselected)
        {
            int nresult = 0;

            //idntify the index of triggered object in the finalItemslst
            int nIndex = findIndex(this._finalItemList, item);

            //Identify the Range of the related database with this object in the finalItemlst
            Range bandInfo = null;
            if (this._dbNameRangeMap.TryGetValue(item.Name, out bandInfo) == false)
                return -1;

            // change this.tempArray
            KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>[] tempList = this._finalItemList.ToArray();

            switch (item.BackupType)
            {
                //1. if this object is not a filegroup backup, just change it and its related fg backup
                case Capability.Contracts.Sql.TDPBackupType.SQL_FULL:
                case Capability.Contracts.Sql.TDPBackupType.SQL_LOG:
                case Capability.Contracts.Sql.TDPBackupType.SQL_FILE:
                case Capability.Contracts.Sql.TDPBackupType.SQL_INCREMENTAL:
                    {
                        if (bselected == true)
                        {
                            // Selecting a non-filegroup backup also selects every filegroup backup
                            // from it to the end of its database, not just up to the next full or
                            // log.
                            for (int i = nIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP)
                                {
                                    this._tempArray[i] = true;
                                }
                            }
                            this._tempArray[nIndex] = true;
                        }
                        else
                        {
                            for (int i = nIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP)
                                {
                                    this._tempArray[i] = false;
                                }
                            }
                            this._tempArray[nIndex] = false;

                        }
                        break;
                    }
                //2. if this object is a filegroup, change it and all the fg backups between it and
                // the latest preceding non-filegroup backup, which is also selected when this object is selected.
                case Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP:
                    {
                        // Defaults to the database start if no non-filegroup backup precedes it,
                        // so filegroups from the first item onward are marked; it is never -1, so
                        // the checks below always pass.
                        int nBeginlogIndex = bandInfo.nBeginIndex;
                        // The backward search starts at the item itself, but being a filegroup it
                        // can't match, so the nearest earlier non-filegroup backup is found.
                        for (int i = nIndex; i >= bandInfo.nBeginIndex; i--)
                        {
                            if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FULL || 
                                tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_LOG ||
                                tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILE||
                                tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_INCREMENTAL)
                        {
                                nBeginlogIndex = i;
                                break;
                            }
                        }

                        if (bselected == true)
                        {
                            if (nBeginlogIndex != -1)
                            {
                                // With no preceding non-filegroup backup, this selects the
                                // database's first item, which is itself a filegroup.
                                this._tempArray[nBeginlogIndex] = true;

                            // mark all fg backup between this fg and log as true
                                for (int i = nBeginlogIndex; i <= nIndex; i++)
                                {
                                    if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP)
                                    {
                                        this._tempArray[i] = true;

                                    }
                                }
                                
                            }
                            

                        }
                        else
                        {
                            if (nBeginlogIndex != -1)
                            {
                                 // Deselecting clears the filegroups back to the preceding backup,
                                 // but leaves that backup itself selected.
                                 for (int i = nBeginlogIndex; i <= nIndex; i++)
                                {
                                    if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP)
                                    {
                                        this._tempArray[i] = false;

                                    }
                                }
                            }


                           

                        }
                        break;
                    }
                default:
                    break;
            }
            return nresult;
        }

        /// <summary>
        /// Auto Selected policy for Normal database backup
        /// </summary>
        /// <param name="item"></param>
        /// <param name="bselected"></param>
        /// <returns></returns>
        private int AutoSelectedPolicy(Capability.Contracts.Sql.ISqlRestoreItem item, bool  bselected)
        {
            int nresult = 0;

            //idntify the index of triggered object in the finalItemslst
            int nIndex = findIndex(this._finalItemList, item);

            //Identify the Range of the related database with this object in the finalItemlst
            Range bandInfo = null;
            if (this._dbNameRangeMap.TryGetValue(item.Name, out bandInfo) == false)
                return -1;

            // change this.tempArray
            KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>[] tempList = this._finalItemList.ToArray();

            switch (item.BackupType)
            {
                //1. if this object is a full backup,
                // it just need be changed alone, because it's current-level root backup
                case Capability.Contracts.Sql.TDPBackupType.SQL_FULL:
                
                        // if this object has been selected, reset all backups in current database level
                        // set this full backup be true and leave other objects false
                        if (bselected == true)
                        {
                            // Selecting a full backup makes it the only selection in its database,
                            // dropping any earlier chain.
                            for (int i = bandInfo.nBeginIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                if (i == nIndex)
                                    this._tempArray[i] = true;
                                else
                                {
                                    this._tempArray[i] = false;
                                }
                            }
                        }
                        else
                        {
                            // Deselecting a full backup clears the whole database, including
                            // backups that don't depend on it.
                            for (int i = bandInfo.nBeginIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                this._tempArray[i] = false;
                            }
                        }
                    break;
                        
                //2. if the object is diff backup and selected, it need mark "full" backup which is prior to it and 
                //it in this.tempList true
                //if this object is not selected, mark this object false and 
                // mark fg backup after diff false
                case Capability.Contracts.Sql.TDPBackupType.SQL_DIFFERENTIAL:
                    {
                        // Searches backward from the differential within its database for the
                        // nearest full backup.
                        int nPreFullIndex = findPreFirstBackup(this._finalItemList, nIndex, Capability.Contracts.Sql.TDPBackupType.SQL_FULL);
                        //sanity checker:but it won't be happen, because there must be a full backup before a diff backup
                        if (nPreFullIndex == -1)
                        {
                            return -1; 
                        }
                        // if this object has been selected, reset all backups in current database level
                        // set root backup and the diff backup be true and leave other objects false
                        if (bselected == true)
                        {
                            for (int i = bandInfo.nBeginIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                if (i == nIndex || i == nPreFullIndex)
                                    this._tempArray[i] = true;
                                else
                                {
                                    this._tempArray[i] = false;
                                }
                            }
                        }
                        else
                        {
                            // Only the differential itself and later filegroups are cleared; its
                            // full backup stays selected.
                            this._tempArray[nIndex] = false;
                            for (int i = nIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                   if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP)
                                   {
                                        this._tempArray[i] = false;
                                   }
                            }
                        }
                        break;
                    }
                    //3. if the object is filegroup backup and selected, it need mark "full" backup which is prior to it and 
                    //it in this.tempList true and its "full" backup related filegroup backups(incl. its diff backup) mark is true
                    // if not selected, mark this object and fg backup after it false
                case Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP:
                    {

                        int nPreFullIndex = findPreFirstBackup(this._finalItemList, nIndex,Capability.Contracts.Sql.TDPBackupType.SQL_FULL);
                        //sanity checker:but it won't be happen, because there must be a full backup before a diff backup
                        if (nPreFullIndex == -1)
                        {
                            return -1; 
                        }

                        // -1 here is normal: it means no differential precedes this filegroup and
                        // the chain starts at the full backup.
                        int nPreDiffIndex = findPreFirstBackup(this._finalItemList, nIndex,Capability.Contracts.Sql.TDPBackupType.SQL_DIFFERENTIAL);
                        // if this object has been selected, reset all backups in current database level
                        // set root backup, the diff backup and its related filegroup backups be true and leave other objects false
                        if (bselected == true)
                        {
                            // The chain starts at the nearest differential if one exists, else the
                            // full; e.g. full at 2, diff at 5, filegroup at 8 selects 2, 5 and
                            // filegroups 5..8.
                            int nStartIndex = nPreFullIndex;
                            if (nPreDiffIndex != -1)
                            {
                                nStartIndex = nPreDiffIndex;
                            }
                            for (int i = bandInfo.nBeginIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                if (i >= nStartIndex && i <= nIndex &&
                                    tempList[i].Key.BackupType ==Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP)
                                {
                                    this._tempArray[i] = true;
                                }
                                else
                                {
                                    // Everything outside that chain in the database is cleared,
                                    // including backups selected before.
                                    this._tempArray[i] = false;
                                }
                            }
                            if (nPreFullIndex != -1)
                            {
                                this._tempArray[nPreFullIndex] = true;
                            }
                            if (nPreDiffIndex != -1)
                            {
                                this._tempArray[nPreDiffIndex] = true;
                            }

                        }
                        else
                        {
                           
                            // Filegroups after this one are cleared as well, since they are kept
                            // only as part of the chain through it.
                            for (int i = nIndex; i <= bandInfo.nEndIndex; i++)
                            {
                                if (tempList[i].Key.BackupType == Capability.Contracts.Sql.TDPBackupType.SQL_FILEGROUP )
                                {
                                    this._tempArray[i] = false;
                                }
                            }
                        }
                        break;
                    }
            
                default:
                    break;
            }

            return nresult;
            
        }
        /// <summary>
        /// Find the index of the object in one List
        /// </summary>
        /// <param name="pairlst"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private int findIndex(List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>> pairlst, Capability.Contracts.Sql.ISqlRestoreItem item)
        {
            int nresult = -1;

            // Matching is by reference, not by value; an equal but distinct item object is not
            // found.
            KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>[] array = pairlst.ToArray();
            for (int i = 0; i < pairlst.Count; i++)
            {
                if (array[i].Key == item)
                {
                    nresult = i;
                    break;
                }
            }
            return nresult;
        }

        /// <summary>
        /// Find the first backup which is with target type and
        /// also is before nIndex in the database
        /// </summary>
        /// <param name="pairlst"></param>
        /// <param name="nIndex"></param>
        /// <param name="type"></param>
        /// <returns> -1 for error</returns>
        private int findPreFirstBackup(List<KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>> pairlst, int nIndex, Capability.Contracts.Sql.TDPBackupType type)
        {
            int nresult = -1;

            int nOperationResult = 0;
            KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>[] array = pairlst.ToArray();
            // get Database Range 
            Range dbRange = null;
            // Uses _finalItemList rather than the passed list for the database name; both are
            // aligned in the callers here.
            if (this._dbNameRangeMap.TryGetValue(this._finalItemList[nIndex].Key.Name, out dbRange) == false)
            {
                nOperationResult = -1;
            }

            // if ok, go down
            if (nOperationResult == 0)
            {
                // The search is bounded by the database's begin index, so a backup of another
                // database is never returned.
                for (int i = nIndex; i >= dbRange.nBeginIndex; i--)
                {
                    if (array[i].Key.BackupType == type)
                    {
                        nresult = i;
                        break;
                    }
                }

            }

            return nresult;
        }

        /// <summary>
        /// get Changed Items
        /// after executing, _changedItemslst will be changed
        /// </summary>
        /// <param name="currentSelectedlst"></param>
        /// <returns></returns>
        public int GetChangedItems(List<Capability.Contracts.Sql.ISqlRestoreItem> currentSelectedlst)
        {
            int nresult = 0;
            int nCurrnetIndex = -1;


            //clear changedItemslst
            _changedItemsList.Clear();
            Capability.Contracts.Sql.ISqlRestoreItem[] preSelectedItemArray = this._preSelectedItemslst.ToArray();
            // Marks which previously selected items are still selected; any left false were
            // deselected.
            bool[] tempArray = new bool[this._preSelectedItemslst.Count];
            for (int i = 0; i < this._preSelectedItemslst.Count; i++)
            {
                tempArray[i] = false;
            }
            // compare the changes between preSelected items with currnetSelected items
            // the result would be stored into changedItemslst
            foreach (Capability.Contracts.Sql.ISqlRestoreItem item in currentSelectedlst )
            {
                nCurrnetIndex = -1;
                for (int i = 0; i < this._preSelectedItemslst.Count; i++)
                {
                    // Reference comparison; an item listed twice in the current selection is
                    // counted once as kept or added twice as new.
                    if (item == preSelectedItemArray[i])
                    {
                        nCurrnetIndex = i;
                        break;
                    }
                }

                // this object added into changedList
                if (nCurrnetIndex < 0)
                {
                    // Newly selected items are recorded as true changes.
                    this._changedItemsList.Add(new KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>(item, true));
                }
                else
                {
                    // mark the preSeleceted items that also be selected on current interface
                    tempArray[nCurrnetIndex] = true;
                }
            }
            for (int i = 0;i< this._preSelectedItemslst.Count;i++ )
            {
                if (tempArray[i] == false)
                {
                    // Previously selected items missing from the current selection are recorded as
                    // false changes.
                    this._changedItemsList.Add(new KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>(this._preSelectedItemslst[i], false));
                }
            }

            // Sorting makes changes apply in database and date order, regardless of the order they
            // were clicked.
            Sort(_changedItemsList);
            return nresult;
        }

        /// <summary>
        /// clear the selected states
        /// </summary>
        /// <param name="initFinalitems"></param>
        public void ClearSelected(bool initFinalitems)
        {

            _changedItemsList.Clear();
            _finalItemList.Clear();
            this._preSelectedItemslst.Clear();
            // after initialize finalItemslist
            // set all states to false
            if (initFinalitems)
            {
                int nCurrent = 0;
                foreach (Capability.Contracts.Sql.ISqlRestoreItem item in _OriItemsList)
                {
                    // Requires init to have run; otherwise _tempArray is null and this throws.
                    this._tempArray[nCurrent++] = false;
                    KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool> pair =
                        new KeyValuePair<Capability.Contracts.Sql.ISqlRestoreItem, bool>(item, false);
                    _finalItemList.Add(pair);
                    
                }
            }
        }

        /// <summary>
        /// clear all
        /// </summary>
        public void Clear()
        {
            _OriItemsList.Clear();
            _changedItemsList.Clear();
            // _tempArray is not reset here; init must be called again after adding items, and the
            // new array replaces it.
            this._finalMap.Clear();
            this._finalItemList.Clear();
            this._errorMesageList.Clear();
            this._preSelectedItemslst.Clear();
            this._dbNameRangeMap.Clear();
             
          
        }

       /// <summary>
        /// get the output item lst
       /// </summary>
       /// <returns></returns>
        public List<Capability.Contracts.Sql.ISqlRestoreItem> GetOutItems()
        {
            // Returns the live list, which the next AutoSelected or ClearSelected call clears and
            // refills.
            return _preSelectedItemslst;
        }

        /// <summary>
        /// get error message
        /// </summary>
        /// <returns></returns>
        public List<String> GetErrorMessage()
        {
            return _errorMesageList;
        }
        //====================================================================
    }
}
