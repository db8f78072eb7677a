/*
 * Implements Get-DpSqlConfig, which returns the SQL settings in one of two shapes chosen by
 * context.Private. In private mode the settings file is read directly with SqlConfigFileUtils, and
 * every item is written to the pipeline on its own with no return-code check. Otherwise the SQL
 * capability manager loads the items. When context.Status.RC is zero, each item is matched by name
 * against a fixed chain of setting names and its value is copied into one DpSqlConfig, which is
 * written as a single object; any other code goes to HandleErrorReporting. Exceptions from either
 * path become one non-terminating error record.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Capability.Contracts.Common;
using Capability.Contracts.Sql;
using Capability.Implementations.Sql;
using Capability.Manager.Sql;
using Dp.Client;
using Valmebex.Cmdlets.Base;
using Valmebex.Common;

namespace IBM.Taltavel.TSM.Cmdlets.SQL
{
    [Cmdlet(VerbsCommon.Get, "DpSqlConfig")]
    public class GetDpSqlConfig : CmdletBaseG1
    {      
        /// <summary>
        /// Wraps the base context in a new SqlContext on each call; this cmdlet adds no settings of
        /// its own to it.
        /// </summary>
        internal ISqlContext GetContext()
        {
            ISqlContext context = new SqlContext(base.GetContext());

            return context;
        }

        protected override void ProcessRecord()
        {
            const string cmdletName = "Get-DpSqlConfig";

            try
            {
                // The inherited ProcessRecord runs before the context is built; if it throws,
                // everything below is skipped and the catch reports the exception.
                base.ProcessRecord();

                List<ISqlCfgItem> sqlCfgs = null;

                ISqlContext context = GetContext();
                context.commonStatusDelegate = CallbackFromUnmanaged;

                // Private mode skips both the capability manager and the return-code check, and
                // outputs the raw ISqlCfgItem objects.
                if (context.Private)
                {
                    //
                    // Private/Older mode...
                    //

                    SqlConfigFileUtils sqlConfigFileUtils = new SqlConfigFileUtils();
                    // A null or empty ConfigFile falls back to Files.DpSqlCfgFile, so an unset
                    // path still reads the default settings file.
                    string configFile = string.IsNullOrEmpty(context.ConfigFile) ? Files.DpSqlCfgFile : context.ConfigFile;

                    sqlCfgs = sqlConfigFileUtils.Load(configFile);

                    // Passing true enumerates the list, so each item reaches the pipeline as a
                    // separate object rather than as one list.
                    WriteObject(sqlCfgs, true);
                }
                else
                {
                    //
                    // Non-Private/New mode...
                    //
                    ICapabilityManagerSql mgr = CapabilityManagerSqlFactory.CreatePosh();
                    // This is set before GetSqlCfgDataFromCfgFile is called, which is the only
                    // manager call this cmdlet makes.
                    mgr.TraceMMC = TraceCallback;

                    //
                    // We need to set the Progress Bar here...
                    //
                    context.commonStatusDelegate = CallbackFromUnmanaged;

                    // The outcome is read from context.Status afterwards, not from the returned
                    // list, so the list is used only when RC is zero.
                    sqlCfgs = mgr.GetSqlCfgDataFromCfgFile(context);
                    if (context.Status.RC == 0)
                    {
                        // A property with no matching item stays null, so a missing setting shows
                        // up as an empty field rather than as an error.
                        DpSqlConfig sqlConfig = new DpSqlConfig();

                        // Each item sets at most one property. The first name that matches in the
                        // chain wins, a name that matches nothing is ignored, and a later item
                        // with the same name overwrites an earlier one. For example, two items
                        // matching STRIPES with values "2" and then "4" leave STRIPes as "4".
                        foreach (ISqlCfgItem item in sqlCfgs)
                        {
                             // All comparisons go through SqlSettingConstants.IsSameValue, so how
                             // names are compared is decided there and not in this cmdlet.
                             if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BACKUPDESTINATION))
                                {
                                    sqlConfig.BACKUPDESTination = item.ConfigValue;
                                }
                             else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BACKUPMETHOD))
                                {
                                    sqlConfig.BACKUPMETHod= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BUFFERS))
                                {
                                    sqlConfig.BUFFers= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.BUFFERSIZE))
                                {
                                    sqlConfig.BUFFERSIze= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.CAPACITYINFOINTERVAL))
                                {
                                    sqlConfig.CAPACITYINFOINTerval= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.CAPACITYINFOLOCATION))
                                {
                                    sqlConfig.CAPACITYINFOLOCation= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.DATEFORMAT))
                                {
                                    sqlConfig.DATEformat= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.DIFFESTIMATE))
                                {
                                    sqlConfig.DIFFESTimate= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.FROMSERVER))
                                {
                                    // The FROMSERVER constant fills FROMSQLserver; property names
                                    // do not always follow the constant names.
                                    sqlConfig.FROMSQLserver= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LANGUAGE))
                                {
                                    sqlConfig.LANGuage= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LOCALDSMAGENTNODE))
                                {
                                    sqlConfig.LOCALDSMAgentnode= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LOGFILE))
                                {
                                    sqlConfig.LOGFile= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.LOGPRUNE))
                                {
                                    sqlConfig.LOGPrune= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.MOUNTWAITFORDATA))
                                {
                                    sqlConfig.MOUNTWaitfordata= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.NUMBERFORMAT))
                                {
                                    sqlConfig.NUMBERformat= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.REMOTEDSMAGENTNODE))
                                {
                                    sqlConfig.REMOTEDSMAgentnode= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLAUTHENTICATION))
                                {
                                    sqlConfig.SQLAUTHentication= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLBUFFERS))
                                {
                                    sqlConfig.SQLBUFFers= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLBUFFERSIZE))
                                {
                                    sqlConfig.SQLBUFFERSIze= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCOMPRESS))
                                {
                                    // Likewise, SQLCOMPRESS fills SQLCOMPression.
                                    sqlConfig.SQLCOMPression= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLCHECKSUM))
                                {
                                    sqlConfig.SQLCHECKSum= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.SQLSERVER))
                                {
                                    sqlConfig.SQLSERVer= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.STRIPES))
                                {
                                    sqlConfig.STRIPes= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, "TIMEFORMAT"))
                                {
                                    // From here on the names are literal strings instead of
                                    // SqlSettingConstants members, so renaming a property or a
                                    // setting also requires editing the matching string.
                                    sqlConfig.TIMEformat= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, "IMPORTVSSSNAPSHOTSONLYWhenneeded"))
                                {
                                    sqlConfig.IMPORTVSSSNAPSHOTSONLYWhenneeded= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, "ALWAYSONNode"))
                                {
                                    sqlConfig.ALWAYSONNode= item.ConfigValue;
                                }
                            else if (SqlSettingConstants.IsSameValue(item.ConfigName, "USEALWAYSONnode"))
                                {
                                    sqlConfig.USEALWAYSONnode= item.ConfigValue;
                                }
                        else if (SqlSettingConstants.IsSameValue(item.ConfigName, SqlSettingConstants.VEBACKUPNODENAME))
                        {
                                    // The chain ends with a constant again: VEBACKUPNODENAME fills
                                    // VEBACKUPNode. An item that matches none of the branches
                                    // changes nothing.
                                    sqlConfig.VEBACKUPNode= item.ConfigValue;
                                }
                           
                        }

                        // Passing false writes the DpSqlConfig as one object, and it is written
                        // even when no item matched.
                        WriteObject(sqlConfig, false);
                    }
                    else
                    {
                        // Reached only in non-private mode when the manager leaves a nonzero RC;
                        // nothing has been written to the pipeline before this point.
                        HandleErrorReporting(context, ErrorCategory.InvalidResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception from either mode gets the cmdlet name as its error id and
                // ReadError as its category, and ends processing of this record.
                WriteError(new ErrorRecord(ex, cmdletName, ErrorCategory.ReadError, ""));
            }
        }
    }
}
