/*
 * Handles the toolbar, context-menu and search events of the SQL restore control, and turns the
 * selected restore items into restore option objects. Refresh and view-switch handlers validate
 * input, swap the visible panel and call PopulateDisplay. Search typing is delayed through
 * _textEntryTimer before the filter goes to whichever item collection QueryDpNode picks.
 * combineSqlRestoreContext builds one ISqlRestoreBackupOption per item. It fills the backup-type
 * parts through getRestoreObjTypeCmdString, then applies any entry in _sqlRestoreMap and the
 * shared _sqlRestoreOptions. combineRestoreVSSMultiDBCmd merges runs of items that share a backup
 * into single items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Capability.Contracts.Common;
using Capability.Contracts.FileSystem;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Valmebex.Resources.Messages;
using Valmebex.Ux.Common;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Ux.Workloads.SQL.Forms {
	public partial class UserSqlRestore : UserControl {
		#region Button Events
		/// <summary>
		/// Both date buttons have the same body. Only the sender differs, so the clicked button
		/// itself is what tells ToolbarUtils.GetDateTime which date is being picked.
		/// </summary>
		private void toolStripButtonFrom_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			ToolbarUtils toolbarUtils = new ToolbarUtils();
			toolbarUtils.GetDateTime( _workloadHostControl, sender );
			Tm.TraceReturn( Tm.TraceFm );
		}

		private void toolStripButtonTo_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			ToolbarUtils toolbarUtils = new ToolbarUtils();
			toolbarUtils.GetDateTime( _workloadHostControl, sender );
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// Shows the chosen item's text as the drop-down caption.
		/// </summary>
		private void toolStripSplitButtonView_DropDownItemClicked( object sender, ToolStripItemClickedEventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			( (ToolStripDropDownButton)sender ).Text = e.ClickedItem.Text;
			// The chosen item's Tag is copied to the run-mode button, so later code reads the
			// selection from that Tag rather than from the caption.
			toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// _bRefresh is set before PopulateDisplay so the repopulation runs as an explicit refresh.
		/// Nothing happens when the date range fails validation.
		/// </summary>
		private void toolStripButtonRefresh_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			if ( RefreshParametersAreValid() ) {
				_bRefresh = true;
				PopulateDisplay( true );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// Returns false, after showing a message, only for a bad date range. When both date boxes
		/// are empty there is nothing to check and it returns true.
		/// </summary>
		private bool RefreshParametersAreValid() {
			Tm.TraceEnter( Tm.TraceFm );
			bool passedValidation = true;
			try {
				// Validation starts only if either box has text. A To date with no From date is
				// rejected at once.
				if ( !string.IsNullOrEmpty( toolStripTextBoxFrom.Text ) || !string.IsNullOrEmpty( toolStripTextBoxTo.Text ) ) {
					if ( string.IsNullOrEmpty( toolStripTextBoxFrom.Text ) ) {
						MessageHandler.DisplayInformation( FmString.AFromDateIsRequired, FmString.RefreshOptionsTitle );
						passedValidation = false;
					} else {
						// Dates come from the boxes' Tags, not their text, and each Tag must hold
						// a DateTime. A missing From Tag counts as DateTime.MinValue and a missing
						// To Tag as the current time, so From set with To empty checks From
						// against now.
						DateTime fromDate = DateTime.MinValue;
						DateTime toDate = DateTime.Now;

						if ( toolStripTextBoxFrom.Tag != null ) {
							fromDate = (DateTime)toolStripTextBoxFrom.Tag;
						}

						if ( toolStripTextBoxTo.Tag != null ) {
							toDate = (DateTime)toolStripTextBoxTo.Tag;
						}

						// The range is rejected only when From is strictly later than To; equal
						// dates pass. An exception here, such as a Tag that is not a DateTime, is
						// traced and the value set so far is returned.
						if ( fromDate.CompareTo( toDate ) > 0 ) {
							MessageHandler.DisplayInformation( FmString.FromDateMustBeOlderThanToDate, FmString.RefreshOptionsTitle );
							passedValidation = false;
						}
					}
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
			return passedValidation;
		}

		/// <summary>
		/// Same body as the view drop-down handler: it sets the caption and copies the chosen
		/// item's Tag to the run-mode button.
		/// </summary>
		private void toolStripSplitButtonRefresh_DropDownItemClicked( object sender, ToolStripItemClickedEventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			( (ToolStripDropDownButton)sender ).Text = e.ClickedItem.Text;
			toolStripDropDownButtonRunMode.Tag = e.ClickedItem.Tag;
			Tm.TraceReturn( Tm.TraceFm );
		}
		#endregion

		#region ContextMenu Events

		/// <summary>
		/// Switches to the file view. The database-view filter is saved before the panels change,
		/// and the file-view filter is loaded only after InitializeFilterSettingsFilesView, so each
		/// view keeps its own filter across switches.
		/// </summary>
		private void filesToolStripMenuItem_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				// Only switch views if it is not the active view...
				if ( !panelFileView.Visible ) {
					userFilterControl1.SaveFile( "tmpSqlDbRecoverFilter.xml" );
					panelDatabaseView.Visible = false;
					panelVeRestoreView.Visible = false;
					panelFileView.Visible = true;
					panelFileView.Dock = DockStyle.Fill;
					PopulateDisplay( true );
					// QueryDpNode chooses which collection is live: _restoreItems or
					// _alwaysonRestoreItems. The group and file detail grids are cleared only when
					// that collection exists but has no SourceList, so stale details don't stay on
					// screen.
					if ( QueryDpNode() ) {
						if ( ( null != _restoreItems ) && ( null == _restoreItems.SourceList ) ) {
							sqlGroupInfoBindingSource.DataSource = null;
							sqlFileLocBindingSource.DataSource = null;
						}
					} else {
						if ( ( null != _alwaysonRestoreItems ) && ( null == _alwaysonRestoreItems.SourceList ) ) {
							sqlGroupInfoBindingSource.DataSource = null;
							sqlFileLocBindingSource.DataSource = null;
						}
					}
					UpdateActionMenus();
					InitializeFilterSettingsFilesView();
					userFilterControl1.OpenFile( "tmpSqlFileRecoverFilter.xml" );
					_bPreDatabaseActive = false;
				}

				// The clicked item's Name is saved as SqlRestoreState even when the view was
				// already active. A sender that is not a ToolStripMenuItem makes t null, and the
				// resulting exception is only traced.
				ToolStripMenuItem t = sender as ToolStripMenuItem;
				Properties.Settings.Default.SqlRestoreState = t.Name;
				Properties.Settings.Default.Save();
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// Fills the filegroup detail grid from the master grid selection, and only while the
		/// detail panel is visible. One selected row binds its groups and then refreshes the file
		/// grid. No rows or several rows clear both grids. A single row whose BackupGroupInfo is
		/// null leaves both grids unchanged.
		/// </summary>
		private void populateGroupDetailView() {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				if ( !panelFileDetailView.Visible ) {
					return;
				}
				if ( sqlRestoreItemFileMasterDataGridView.SelectedRows.Count > 0 ) {
					if ( sqlRestoreItemFileMasterDataGridView.SelectedRows.Count == 1 ) {
						var selectedRow = sqlRestoreItemFileMasterDataGridView.SelectedRows[0].DataBoundItem as ISqlRestoreItem;
						if ( selectedRow != null && selectedRow.BackupGroupInfo != null ) {
							// Log backups carry no filegroup breakdown, so both detail grids are
							// emptied for them.
							if ( selectedRow.BackupType == TDPBackupType.SQLLOG ) {
								sqlGroupInfoBindingSource.DataSource = null;
								sqlFileLocBindingSource.DataSource = null;
							} else {
								List<SqlGroupInfo> groupInfolst = selectedRow.BackupGroupInfo;
								sqlGroupInfoBindingSource.DataSource = groupInfolst;
								populateFileDetailView();
							}
						}
					} else {
						sqlGroupInfoBindingSource.DataSource = null;
						sqlFileLocBindingSource.DataSource = null;
					}

				} else {
					sqlGroupInfoBindingSource.DataSource = null;
					sqlFileLocBindingSource.DataSource = null;
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// Binds the file grid to the files of the first selected master row that belong to the
		/// group selected in the group grid. If the group grid has no rows, the file grid is left
		/// as it was.
		/// </summary>
		private void populateFileDetailView() {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				if ( !panelFileDetailView.Visible ) {
					return;
				}
				if ( sqlRestoreItemFileMasterDataGridView.SelectedRows.Count > 0 ) {
					var selectedRow = sqlRestoreItemFileMasterDataGridView.SelectedRows[0].DataBoundItem as ISqlRestoreItem;
					if ( selectedRow != null && selectedRow.BackupFileLoc != null ) {
						List<SqlFileLoc> FileLoclst = selectedRow.BackupFileLoc;

						// Several or no selected group rows clear the file grid, because one group
						// is needed to filter by.
						if ( sqlRestoreItemGroupDetailDataGridView.RowCount > 0 ) {
							if ( sqlRestoreItemGroupDetailDataGridView.SelectedRows.Count == 1 ) {
								SqlGroupInfo groupRow = sqlRestoreItemGroupDetailDataGridView.SelectedRows[0].DataBoundItem as SqlGroupInfo;
								if ( groupRow != null ) {
									string GroupLogicName = groupRow.GroupLogicName;
									List<SqlFileLoc> FileLoclstTemp = new List<SqlFileLoc>();
									foreach ( SqlFileLoc fileLocitem in FileLoclst ) {
										// The match is an exact, case-sensitive string Equals. For
										// example, with groups PRIMARY and FG1 and FG1 selected,
										// only files whose GroupLogicName is exactly "FG1" are
										// shown.
										if ( fileLocitem.GroupLogicName.Equals( GroupLogicName ) ) {
											FileLoclstTemp.Add( fileLocitem );
										}
									}
									sqlFileLocBindingSource.DataSource = FileLoclstTemp;
								}
							} else {
								sqlFileLocBindingSource.DataSource = null;
							}
						}
					}
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// Mirror of the file-view switch. It saves the file-view filter, shows the database panel,
		/// loads the database filter after InitializeFilterSettingsDatabaseView, and sets
		/// _bPreDatabaseActive to true.
		/// </summary>
		private void databasesToolStripMenuItem_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				// Only switch views if it is not the active view...
				if ( false == panelDatabaseView.Visible ) {
					userFilterControl1.SaveFile( "tmpSqlFileRecoverFilter.xml" );
					panelFileView.Visible = false;
					panelVeRestoreView.Visible = false;
					panelDatabaseView.Visible = true;
					panelDatabaseView.Dock = DockStyle.Fill;
					PopulateDisplay( true );
					UpdateActionMenus();
					InitializeFilterSettingsDatabaseView();
					userFilterControl1.OpenFile( "tmpSqlDbRecoverFilter.xml" );
					_bPreDatabaseActive = true;
				}

				ToolStripMenuItem t = sender as ToolStripMenuItem;
				Properties.Settings.Default.SqlRestoreState = t.Name;
				Properties.Settings.Default.Save();
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}

		#endregion

		/// <summary>
		/// Copies the chosen item's Tag to the refresh button. It then clears the search box, which
		/// raises TextChanged when the box held text, so the debounce timer re-runs the filter with
		/// empty text for the new view.
		/// </summary>
		private void toolStripDropDownButtonView_DropDownItemClicked( object sender, ToolStripItemClickedEventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			( (ToolStripDropDownButton)sender ).Text = e.ClickedItem.Text;
			toolStripDropDownButtonRefresh.Tag = e.ClickedItem.Tag;
			// Empty the search text since we are changing views..
			toolStripTextBoxSearch.Text = string.Empty;
			Tm.TraceReturn( Tm.TraceFm );
		}

		/// <summary>
		/// Both refresh-mode items only persist the inverted flag SqlDisableAutoRefresh. Reading
		/// the flag happens elsewhere.
		/// </summary>
		private void automaticRefreshToolStripMenuItem_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			Properties.Settings.Default.SqlDisableAutoRefresh = false;
			Properties.Settings.Default.Save();
			Tm.TraceReturn( Tm.TraceFm );
		}

		private void manualRefreshToolStripMenuItem_Click( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			Properties.Settings.Default.SqlDisableAutoRefresh = true;
			Properties.Settings.Default.Save();
			Tm.TraceReturn( Tm.TraceFm );
		}

		#region Search
		/// <summary>
		/// Stopping and then starting _textEntryTimer restarts its interval on every keystroke. The
		/// filter therefore runs only once typing pauses for a full interval.
		/// </summary>
		private void toolStripTextBoxSearch_TextChanged( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				// restart the timer
				_textEntryTimer.Stop();
				_textEntryTimer.Start();
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}

		private void textEntryTimer_Tick( object sender, EventArgs e ) {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				// The timer is stopped first, so each pause in typing triggers exactly one filter
				// pass. The search text goes to the collection QueryDpNode selects. Nothing
				// happens if that collection is null.
				_textEntryTimer.Stop();
				//query the nodename 1st then filter
				if ( QueryDpNode() ) {
					if ( _restoreItems != null ) {
						toolStripStatusLabel.Text = FmString.Searching;
						_restoreItems.SearchFilter = toolStripTextBoxSearch.Text;
						toolStripStatusLabel.Text = string.Empty;
						HandleDisplayActiveOrAll();
						toolStripStatusLabel.Text = GetStatusMessage();
					}
				} else {
					if ( _alwaysonRestoreItems != null ) {
						toolStripStatusLabel.Text = FmString.Searching;
						_alwaysonRestoreItems.SearchFilter = toolStripTextBoxSearch.Text;
						toolStripStatusLabel.Text = string.Empty;
						HandleDisplayActiveOrAll();
						toolStripStatusLabel.Text = GetStatusMessage();
					}
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}
		#endregion

		/// <summary>
		/// convert tsm backupInfo to restore Context (BackupObject struct)
		/// </summary>
		private int getRestoreObjTypeCmdString( TDPBackupType objtype, RestoreType restType, string objID, List<string> groupNamelst, List<string> fileLogicNamelst, ref ISqlRestoreBackupOption RestoreContext ) {
			// Always returns 0. It sets backupType, then appends to the context's lists by backup
			// type and restore scope. Lists are created only when null and are appended to, never
			// replaced, so calling it twice on one context accumulates names. Types not handled in
			// the switch, such as SQLLOG, get only backupType and the object name.
			Tm.TraceEnter( Tm.TraceFm );
			int retValue = 0;
			try {
				RestoreContext.backupType = objtype;
				switch ( objtype ) {
				case TDPBackupType.FULL:
				case TDPBackupType.FORCE_FULL:
				case TDPBackupType.CHANGED_FULL:
					// Changed-full backups also record the object id in SetObjectNames. The id is
					// added even when objID is null.
					if ( objtype == TDPBackupType.CHANGED_FULL ) {
						if ( RestoreContext.SetObjectNames == null ) {
							RestoreContext.SetObjectNames = new List<string>();
						}
						RestoreContext.SetObjectNames.Add( objID );
					}
					// For full backups, FullItem adds nothing extra. GroupItem adds all given
					// group names and FileItem adds all logical file names.
					switch ( restType ) {
					case RestoreType.FullItem:
						break;
					case RestoreType.GroupItem:
						if ( RestoreContext.GroupName == null ) {
							RestoreContext.GroupName = new List<string>();
						}
						RestoreContext.GroupName.AddRange( groupNamelst );
						break;
					case RestoreType.FileItem:
						if ( RestoreContext.LogicalFileName == null ) {
							RestoreContext.LogicalFileName = new List<string>();
						}
						RestoreContext.LogicalFileName.AddRange( fileLogicNamelst );
						break;
					default:
						break;
					}
					break;
				case TDPBackupType.VSS:
					// For VSS, a file-level restore adds only the first group name, together with
					// all logical file names. groupNamelst must therefore hold at least one entry;
					// an empty list throws, and the exception is only traced.
					switch ( restType ) {
					case RestoreType.GroupItem:
						if ( RestoreContext.GroupName == null ) {
							RestoreContext.GroupName = new List<string>();
						}
						RestoreContext.GroupName.AddRange( groupNamelst );
						break;
					case RestoreType.FileItem:
						if ( RestoreContext.GroupName == null ) {
							RestoreContext.GroupName = new List<string>();
						}
						RestoreContext.GroupName.Add( groupNamelst[0] );
						if ( RestoreContext.LogicalFileName == null ) {
							RestoreContext.LogicalFileName = new List<string>();
						}
						RestoreContext.LogicalFileName.AddRange( fileLogicNamelst );
						break;
					default:
						break;
					}
					break;
				case TDPBackupType.DIFFERENTIAL:
					// Differential group and file restores both pass logical file names, and never
					// group names.
					if ( ( restType == RestoreType.GroupItem ) || ( restType == RestoreType.FileItem ) ) {
						if ( RestoreContext.LogicalFileName == null ) {
							RestoreContext.LogicalFileName = new List<string>();
						}
						RestoreContext.LogicalFileName.AddRange( fileLogicNamelst );
					}
					
					break;
				}
				//after reset the context.backtype
				//the backupType need to set the statement for multi db
				if ( objID != null ) {
					// A null objID adds nothing here. combineSqlRestoreContext passes null for
					// combined "name(id)" items, so they get no ObjectNames entry.
					if ( RestoreContext.ObjectNames == null ) {
						RestoreContext.ObjectNames = new List<string>();
					}
					RestoreContext.ObjectNames.Add( objID );
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
			return retValue;
		}

		/// <summary>
		/// Groups consecutive items with the same backup date (case-insensitive), location and
		/// type. Each run of two or more becomes a clone of its last item, named after the whole
		/// run, and the run's originals go into PassedItemlst. Only non-adjacent matches stay
		/// apart. A null list returns -1; otherwise 0 is returned, even after a traced exception.
		/// </summary>
		private int combineRestoreVSSMultiDBCmd( List<ISqlRestoreItem> restoreItems, out List<ISqlRestoreItem> PassedItemlst, out List<ISqlRestoreItem> NewItemlst ) {
			Tm.TraceEnter( Tm.TraceFm );
			NewItemlst = new List<ISqlRestoreItem>();
			PassedItemlst = new List<ISqlRestoreItem>();
			if ( restoreItems == null ) {
				return -1;
			}
			try {
				//change the restoreItems into restoreContext list
				//if there's vss multi db,combine vss multi db into 1 cmd
				//if backupMethod used for restore vss multi db is selected backup
				List<string> objname = new List<string>();
				int i = 0, start = 0;
				ISqlRestoreItem firstItem = restoreItems[start];
				// On a mismatch i is not advanced, so the next pass compares restoreItems[i] with
				// itself as the new firstItem and adds it to the fresh run.
				while ( i < restoreItems.Count ) {
					//restore cmd for vss multi db are in the same date selected backup,same location,vss
					if ( ( string.Compare( restoreItems[i].BackupDate, firstItem.BackupDate, true ) == 0 )
						 && ( restoreItems[i].Backuplocation == firstItem.Backuplocation )
						 && ( restoreItems[i].BackupType == firstItem.BackupType ) ) {
						objname.Add( restoreItems[i].Name + "(" + restoreItems[i].ObjectId.Trim() + ")" );
						i++;
					} else {
						// Trace for A, B sharing a backup and then C: A and B are added; at C,
						// objname holds 2, so a clone of B named "A(idA),B(idB)" goes into
						// NewItemlst and A, B go into PassedItemlst. C then starts a run of 1 that
						// produces nothing.
						if ( objname.Count > 1 ) {
							string objnamestr = string.Join( ",", objname.ToArray() );
							ISqlRestoreItem tempitem = restoreItems[i - 1].Clone() as ISqlRestoreItem;
							tempitem.Name = objnamestr;
							NewItemlst.Add( tempitem );

							PassedItemlst.AddRange( restoreItems.GetRange( start, i - start ) );
						}
						start = i;
						firstItem = restoreItems[start];
						objname.Clear();
					}
				}
				// Closes the final run, which the loop never flushes because it exits without a
				// mismatch.
				if ( ( i == restoreItems.Count ) && ( objname.Count > 1 ) ) {
					string objnamestr = string.Join( ",", objname.ToArray() );
					ISqlRestoreItem tempitem = restoreItems[i - 1].Clone() as ISqlRestoreItem;
					tempitem.Name = objnamestr;
					NewItemlst.Add( tempitem );
					PassedItemlst.AddRange( restoreItems.GetRange( start, i - start ) );
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
			return 0;
		}

		/// <summary>
		/// Builds a new restore context for one item and returns it through restoreContext, which
		/// stays null when the item is null (return -1). The return value is that of
		/// getRestoreObjTypeCmdString. The item's name always becomes the component.
		/// </summary>
		private int combineSqlRestoreContext( ISqlRestoreItem restoreItem, List<string> groupNamelst, List<string> fileLogicNamelst, SqlRestorePITOption restorePitOpt, bool bRecovery, out ISqlRestoreBackupOption restoreContext ) {
			Tm.TraceEnter( Tm.TraceFm );
			restoreContext = null;
			if ( restoreItem == null ) {
				return -1;
			}
			int retValue = 0;
			try {
				restoreContext = new SqlRestoreBackupOption();
				string objname = null;
				if ( restoreContext.Components == null ) {
					restoreContext.Components = new List<string>();
				}
				//if select instance used eq restore instance,fix restore components format
				if ( restoreItem.Name.Contains( "(" ) && restoreItem.Name.Contains( ")" ) ) {
					// A name with parentheses is a combined multi-database name. objname stays
					// null for it, so no per-object name is added; other names also pass their
					// ObjectId.
					restoreContext.Components.Add( restoreItem.Name );
				} else {
					restoreContext.Components.Add( restoreItem.Name );
					objname = restoreItem.ObjectId;
				}

				//get restore back type and restore info
				retValue = getRestoreObjTypeCmdString( restoreItem.BackupType, _restoreType, objname, groupNamelst, fileLogicNamelst, ref restoreContext );
				restoreContext.backupType = restoreItem.BackupType;

				if ( restoreItem.BackupType == TDPBackupType.FULL ||
					 restoreItem.BackupType == TDPBackupType.FORCE_FULL ||
					 restoreItem.BackupType == TDPBackupType.VSSONLINE ||
					 restoreItem.BackupType == TDPBackupType.VSSOFFLINE ) {
					// BackupMethod and Backuplocation enum values are used directly as indexes
					// into the string tables. They are set only for full, force-full and VSS
					// online/offline items.
					restoreContext.BackupMethod = RestoreCommonSTRING.BACKUPMETHODSTRING[(int)restoreItem.BackupMethod];
					restoreContext.BackupDestination = RestoreCommonSTRING.BACKUPDESTINATIONSTRING[(int)restoreItem.Backuplocation];
				}

				restoreContext.QueryNodeType = _tsmNodeType;

				restoreContext.FromServer = restoreItem.SqlServerName;
				SqlRestoreAlternativeLocation alternativeLoc = null;
				bool bAlterInst = false;

				// An entry in _sqlRestoreMap holds the user's alternate location for this exact
				// item. It is removed at the end of this call, so it applies once; a second call
				// for the same item falls back to the default instance.
				if ( _sqlRestoreMap.TryGetValue( restoreItem, out alternativeLoc ) ) {
					//relocate files
					if ( alternativeLoc.RelocateFileOpt.IsRelocateFileLoc ) {
						// Fixed-directory modes join directories with commas in this order: all
						// files, log files, other files. For example, All2Dir with A gives "A",
						// AlllogFile with A and L gives "A,L", and AllAll gives "A,L,O". AllEach
						// instead lists each logical name with its full path, PhysicalPath + "\" +
						// PhysicalName.
						StringBuilder sbdirAllDir = new StringBuilder();
						Tuple<string, string> logicalpath;

						switch ( alternativeLoc.RelocateFileOpt.RelocateType ) {
						case SqlRelocateType.All2Dir:
							sbdirAllDir.Append( alternativeLoc.RelocateFileOpt.AllfiletoDir );
							restoreContext.RelocateDir = sbdirAllDir.ToString();
							break;
						case SqlRelocateType.AlllogFile:
							sbdirAllDir.Append( alternativeLoc.RelocateFileOpt.AllfiletoDir );
							sbdirAllDir.Append( "," );
							sbdirAllDir.Append( alternativeLoc.RelocateFileOpt.LogfiletoDir );
							restoreContext.RelocateDir = sbdirAllDir.ToString();
							break;
						case SqlRelocateType.AllAll:
							sbdirAllDir.Append( alternativeLoc.RelocateFileOpt.AllfiletoDir );
							sbdirAllDir.Append( "," );
							sbdirAllDir.Append( alternativeLoc.RelocateFileOpt.LogfiletoDir );
							sbdirAllDir.Append( "," );
							sbdirAllDir.Append( alternativeLoc.RelocateFileOpt.OtherfiletoDir );
							restoreContext.RelocateDir = sbdirAllDir.ToString();
							break;
						case SqlRelocateType.AllEach:
							restoreContext.Relocatefiles = new List<Tuple<string, string>>();
							foreach ( SqlFileLoc fileitem in alternativeLoc.RelocateFileOpt.FilesLoclst ) {
								logicalpath = new Tuple<string, string>( fileitem.LogicName, ( fileitem.PhysicalPath + "\\" + fileitem.PhysicalName ) );
								restoreContext.Relocatefiles.Add( logicalpath );
							}
							break;
						}
					}
					//restore to new loc
					if ( alternativeLoc.RestoretoOpt.IsRestoretoNewLoc ) {
						// A new database and instance name from the map replace the defaults, and
						// bAlterInst keeps _sqlInstance from overwriting the instance.
						restoreContext.RestoreIntoNewDB = alternativeLoc.RestoretoOpt.NewDBName;
						restoreContext.SqlInstanceName = alternativeLoc.RestoretoOpt.NewInstName;
						bAlterInst = true;
					}
				}
				//new DBName/NewInstance not used,restore db to the same DB by default
				if ( !bAlterInst ) {
					// The port is looked up from whichever instance name ends up chosen, the
					// alternate one or _sqlInstance.
					restoreContext.SqlInstanceName = _sqlInstance;
				}

				//set port for each restore item
				restoreContext.Port = GetPortByInstance( restoreContext.SqlInstanceName );
				//set pit time
				if ( restorePitOpt != null ) {
					// The point-in-time option object passed in is stored on the context.
					restoreContext.sqlRestorePITOption = new SqlRestorePITOption();
					restoreContext.sqlRestorePITOption = restorePitOpt;
				}

				//get restore option
				if ( _sqlRestoreOptions != null ) {
					//enable for Stdaln to restore objects owned by other window users,need access for the target db dir for each window users.
					//change the dpsqlRestore_stndaln.opt does not work
					if ( _sqlRestoreOptions.DbOwnerOnly ) {
						// The remaining options are read only when _sqlRestoreOptions is set;
						// otherwise those context fields keep their defaults.
						restoreContext.bDBOonly = _sqlRestoreOptions.DbOwnerOnly;
					}
					//some limitation for instantrestore,only sql2012,only VSS full,pit time is off
					if ( ( restoreItem.BackupType == TDPBackupType.VSSONLINE ) || ( restoreItem.BackupType == TDPBackupType.VSSOFFLINE ) ) {
						// Instant restore is considered only for VSS online/offline items. It
						// needs both the user option and FcmLicenseInstalled.
						if ( _sqlRestoreOptions.InstantRestore && _oem.FcmLicenseInstalled ) {
							restoreContext.bInstantRestore = true;
						} else {
							restoreContext.bInstantRestore = false;
						}
					}
					//skip VSS,CHANGED_FULL,DIFFERENTIAL,fileandgroup restore recovery
					//if restoreItem.BackupType is sqlLog and pitTime is on, use recovery
					if ( ( restoreItem.BackupType != TDPBackupType.VSS )
						 && ( restoreItem.BackupType != TDPBackupType.CHANGED_FULL )
						 && ( restoreItem.BackupType != TDPBackupType.DIFFERENTIAL )
						 && ( _restoreType != RestoreType.GroupItem )
						 && ( _restoreType != RestoreType.FileItem ) ) {
						// Recovery is decided only for item types and restore scopes outside the
						// excluded list. It is on when RunRecovery is set and the caller allows
						// it. A log item with a point-in-time option also gets recovery even when
						// RunRecovery is off. All other cases turn it off.
						if ( _sqlRestoreOptions.RunRecovery && bRecovery != false ) {
							restoreContext.bRecovery = true;
						} else if ( ( restoreItem.BackupType == TDPBackupType.SQLLOG ) && ( restorePitOpt != null ) ) {
							restoreContext.bRecovery = true;
						} else {
							restoreContext.bRecovery = false;
						}
					}
					// Replace is never set for log items. Stripes is copied only when positive, so
					// 0 leaves the context default.
					if ( restoreItem.BackupType != TDPBackupType.SQLLOG ) {
						restoreContext.bReplace = _sqlRestoreOptions.Replace;
					}
					if ( _sqlRestoreOptions.Stripes > 0 ) {
						restoreContext.Stripes = _sqlRestoreOptions.Stripes;
					}
					//wait for mount tape
					if ( _sqlRestoreOptions.WaitForTapeMountsRestore ) {
						// The tape-mount wait flag is always written, as the yes or no string,
						// whenever options exist.
						restoreContext.MountWaitForData = RestoreCommonSTRING.VALUEYES;
					} else {
						restoreContext.MountWaitForData = RestoreCommonSTRING.VALUENO;
					}

					//#Week1 Limitation: This parameter is only for TDP for SQL Server backups using VDI and VSS.
					if ( restoreItem.BackupMethod == TDPBackupMethod.VDI ) {
						//#Week1 Limitation:
						//For VDI backups, TDP for SQL Server supports the standby option only with MODE=NORECOVERY and MODE=REVERT. 
						//The standby option cannot be used with MODE=RECOVER or MODE=ALWAYSON.
						if ( restoreItem.BackupType == TDPBackupType.SQLLOG || restoreItem.BackupType == TDPBackupType.FULL
							 || restoreItem.BackupType == TDPBackupType.SQLDIFF ) {
							// The standby undo-file option is considered only for VDI backups of
							// log, full or SQL differential type.
							AddUndoFileNameOption( ref restoreContext );
						}
					}
					//#Week1 Limitation:
					//VSS restore is only supported on Microsoft Windows and is identified by BACKUPMETHOD=VSS. 
					//To verify VSS backups using the VERIFYONLY option, 
					//TDP for SQL Server must be installed on Windows and VDI Support must be enabled for the SQL Server instance being used (which will be the default).
					if ( restoreItem.BackupMethod == TDPBackupMethod.VDI && _isRestoreVerifyOnly ) {
						// Verify-only is copied from the options only for VDI backups and only
						// while _isRestoreVerifyOnly is set.
						restoreContext.bVerifyOnly = _sqlRestoreOptions.VerifyOnly;
					}
				}
				//set Sql authentication
				AddSqlAuthOptions( ref restoreContext );

				//looking for matching restore item and relocate loc
				if ( alternativeLoc != null ) {
					// Consumes the map entry so a later item with no alternate location cannot
					// pick it up.
					_sqlRestoreMap.Remove( restoreItem );
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
			return retValue;
		}

		/// <summary>
		/// Appends the standby parameter followed by the undo file name, but only when
		/// checkStandbyUndoFile approves the grid now in use and a file name is set. The grid is
		/// sqlRestoreItemDataGridView while the database view is showing, and _activeDataGridView
		/// otherwise.
		/// </summary>
		private void AddUndoFileNameOption( ref List<string> argsList ) {
			Tm.TraceEnter( Tm.TraceFm );
			try {
				DataGridView datagrid = null;
				if ( panelDatabaseView.Visible ) {
					datagrid = sqlRestoreItemDataGridView;
				} else {
					datagrid = _activeDataGridView;
				}
				if ( checkStandbyUndoFile( datagrid ) ) {
					if ( !string.IsNullOrEmpty( _sqlRestoreOptions.Undofilename ) ) {
						argsList.Add( RestoreCommonSTRING.PARAMSTANDBY + _sqlRestoreOptions.Undofilename );
					}
				}
			} catch ( Exception ex ) {
				Tm.TraceException( Tm.TraceFm, ex );
			}
			Tm.TraceReturn( Tm.TraceFm );
		}
	}
}
