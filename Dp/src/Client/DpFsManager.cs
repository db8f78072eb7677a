/*
 * Reports the file-system data-protection component's version, install state, node and server
 * settings and language packs, for the local machine or for a remote one. Local values come from
 * the inherited Refresh. For a remote IComputer, RefreshAsync runs a fixed PowerShell command on
 * that host. It turns the output into a DpFsManager plus a list of strings and copies the fields
 * onto this instance. PowerShell errors are kept in Errors, and exceptions are traced rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Diagnostics.Tracing;
using fm.PowerShellSupport;
using System.Management.Automation;
using Valmebex.Model;
using Valmebex.Xml;


namespace Dp.Client
{
    //**************************************************
    #region DpFsManager Class

    public class DpFsManager : DpFsManagerBase
    {
        // private property
        private PoSh _ps = new PoSh();

        // public property
        public List<ErrorRecord> Errors { get; set; }
        /// <summary>
        /// When this is null or marks the local computer, RefreshAsync reads this machine;
        /// otherwise its Name and Credential target the remote call.
        /// </summary>
        public IComputer Computer { get; set; }

        // constructors
        public DpFsManager()
        {
            // get the infomation
            this.Refresh();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one reads nothing, so the properties stay
        /// unset until RefreshAsync is called.
        /// </summary>
        public DpFsManager(IComputer Computer)
        {
            this.Computer = Computer;
        }

        public async System.Threading.Tasks.Task RefreshAsync()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                if (this.Computer == null || this.Computer.IsLocalComputer == true)
                {
                    this.Refresh();
                    return;
                }
                
                var temp = await RefreshAsyncHelper(this.Computer.Credential, this.Computer.Name);


                // A null result, from no objects being returned or from a traced failure, leaves
                // the current values untouched; MediaPath is never copied from the remote object.
                if (temp != null)
                {
                    this.Version = temp.Version;
                    this.IsInstalled = temp.IsInstalled;
                    this.NodeName = temp.NodeName;
                    this.ServerName = temp.ServerName;
                    this.ServerType = temp.ServerType;
                    this.LanguagePacks = temp.LanguagePacks;
                }
            }
            catch (Exception e) { Tm.TraceException(Tm.TraceFm, e); }
        }

        private async System.Threading.Tasks.Task<DpFsManager> RefreshAsyncHelper(PSCredential credential, string computerName)
        {
            DpFsManager localObject = null;

            try
            {
                // Example
                // $R = Get-FcmMmcPrivateInfo -Name PiDpFsManager

                var computerNames = new List<string>();
                computerNames.Add(computerName);

                var cmd = string.Format("Get-FcmMmcPrivateInfo -Name {0}", "PiDpFsManager");
                
                var tuple = await this._ps.GetPowerShellResultsAsync(false, false, false, true, cmd, computerNames, credential);

                // Errors is replaced on each remote call that returns, whether or not any objects
                // came back.
                this.Errors = tuple.Item2;
                var objs = this._ps.GetBaseObjectList<DpFsManager>(tuple.Item1);

                var tempStrObjects = this._ps.GetPsObjectOfType<String>(tuple.Item1);

                var stringObjs = tempStrObjects.Select(psObj => psObj.ToString()).ToList();

                // With no deserialized object the method returns null even if strings came back;
                // otherwise only the first object is used, and all string results become its
                // language packs.
                if (objs.Count > 0)
                {
                    localObject = objs[0];
                    localObject.LanguagePacks = stringObjs;
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }

            return localObject;
        }
    }

    #endregion DpFsManager Class
}
