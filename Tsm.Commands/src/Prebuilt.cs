/*
 * Produces server-administration text in two ways: by querying a server instance for its name, and
 * by assembling a macro of define, register and grant commands from feature flags and node names.
 * GetServerName runs one select through Command, hands the raw output to Transform to get a
 * DataSet, and reads one column from the first row, tracing each step and returning an empty
 * string on errors or exceptions. CreateTsmMacro only builds text in a StringBuilder and contacts
 * no server. Its sections follow a fixed order: storage pools, policy domains, the VSS node, then
 * application nodes with their proxy grants.
 */
using System;
using System.Data;
using System.Text;
using Tsm.Data;
using Tsm.Server;
using Valmebex.Diagnostics.Tracing;

namespace Tsm.Commands
{
    /// <summary>
    /// Holds no fields, so GetServerName keeps no state between calls and CreateTsmMacro is static;
    /// the two can be called in any order.
    /// </summary>
    public class Prebuilt
    {
        // get the name of the server
        public string GetServerName(Instance tsmServer)
        {
            // TraceEnter pairs with TraceReturn before the return; because the catch swallows
            // every exception raised inside the try, each path out of the try reaches that closing
            // trace.
            Tm.TraceEnter(Tm.TraceFm);
            // Starts empty, which is what callers get back when the command reports errors, when
            // the result has no rows, or when an exception is caught before the column is read.
            String s = String.Empty;
            try
            {
                Tm.TraceInformation(Tm.TraceFm, "Creating new server command");
                // The quoted alias is spelled the same as the column name read from the first row
                // below, so change the alias and that Field lookup together.
                String c = "select server_name as \"SERVER_NAME\" from status";
                // Transaction is the command kind passed along with the instance; after Execute
                // the same object exposes Errors and Output, which the rest of the method reads.
                Command q = new Command(Command.CommandType.Transaction, c, tsmServer);
                Tm.TraceInformation(Tm.TraceFm, "About to execute command: {0}", c);
                // The return code is only traced; success is judged from Errors instead, so a
                // nonzero rc with empty Errors still goes on to parse Output.
                int rc = q.Execute();
                Tm.TraceInformation(Tm.TraceFm, "Completed command: {0} return {1}", c, rc);

                // Trim makes whitespace-only error text count as no error. When real error text is
                // present the method traces it and skips parsing entirely, leaving s empty.
                if (!String.IsNullOrEmpty(q.Errors.Trim()))
                {
                    Tm.TraceInformation(Tm.TraceFm, "Command errors: {0}", q.Errors.Trim());
                    if (q.Errors.Trim().Length > 0)
                    {
                        // Logs the trimmed error text and its length at error level; afterwards
                        // control falls through to the final trace and returns the empty string.
                        Tm.TraceError(Tm.TraceFm, 0,
                            "GetServerName() - Throwing Exception on returned errors: {0}, length: {1}",
                            q.Errors.Trim(), q.Errors.Trim().Length);
                    }
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Command output: {0}", q.Output);

                    // now transform the output into a dataset
                    Transform t = new Transform();
                    // Transform turns the raw command output into a DataSet; if that set has no
                    // tables, indexing Tables[0] throws and the catch turns it into an
                    // empty-string return.
                    var ds = t.TsmDataToDataSet(q.Output);
                    var r = ds.Tables[0];

                    // Zero rows leaves s empty; only the first row is read even when the query
                    // returns several.
                    if (r.Rows != null && r.Rows.Count > 0)
                    {
                        var row = r.Rows[0];
                        if (row != null)
                        {
                            // Field<String> yields null when the cell holds DBNull, so in that
                            // case the method returns null rather than the empty string.
                            s = row.Field<String>("SERVER_NAME");
                        }
                    }

                    // The traced value is exactly what is returned, including an empty or null
                    // name.
                    Tm.TraceInformation(Tm.TraceFm, "server name: {0}", s);
                }
            }
            catch (Exception e)
            {
                // The exception is traced and swallowed, never rethrown; s keeps whatever it held
                // at that point, which is the empty string unless the column was already read.
                Tm.TraceException(Tm.TraceFm, e);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return s;
        }


        /// <summary>
        /// generates a basic macro meant as a tutorial for setting up TSM for supporting application
        /// consistent data protection
        /// </summary>
        /// <param name="bConfigureSqlVSS"> true if doing sql vss</param>
        public static string CreateTsmMacro(
                bool configureSql,
                bool configureExchange,
                bool configureFs,
                string nodeNameVss,
                string nodeNameSql,
                string nodeNameAlwaysOn,
                string nodeNameVeBackup,
                string nodeNameExc,
                string nodeNameCommon,
                string nodeNameFs,
                string tempPw,
                bool bConfigureSqlVSS)
        {
            // create a tutorial macro
            StringBuilder sb = new StringBuilder();
            // Builds text only. With all three feature flags false the result is this five-line
            // header, then a blank line, the three-line closing banner and a final blank line.
            sb.AppendLine(@"/*=============================================================================*/");
            sb.AppendLine(@"/* This macro is generated as part of the TSM configuration wizard.            */");
            sb.AppendLine(@"/* A TSM administrator can use this information as an example of one way to    */");
            sb.AppendLine(@"/* to configure TSM to support application data protection.                    */");
            sb.AppendLine(@"/*=============================================================================*/");

            // Pool sections come before the policy sections because each copy group defined later
            // names one of these pools as its dest: fcm_spsql, fcm_spexc or fcm_spfs.
            if (configureSql == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, define a stgpool and volume for sql                              */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                // Pool and volume names are fixed literals, not parameters, so every generated
                // macro uses the same names and the copy group dest values below must repeat them
                // exactly.
                sb.AppendFormat("define stgpool      {0} disk{1}", "fcm_spsql", Environment.NewLine);
                sb.AppendFormat("define spacetrigger stg stgpool={0}{1}", "fcm_spsql", Environment.NewLine);
                sb.AppendFormat("define volume       {0} {1} formatsize=100{2}", "fcm_spsql", "fcm_volsql1.dsm", Environment.NewLine);
            }

            // Same three commands as the sql block, using the exc pool and volume names.
            if (configureExchange == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, define a stgpool and volume for exchange                         */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("define stgpool      {0} disk{1}", "fcm_spexc", Environment.NewLine);
                sb.AppendFormat("define spacetrigger stg stgpool={0}{1}", "fcm_spexc", Environment.NewLine);
                sb.AppendFormat("define volume       {0} {1} formatsize=100{2}", "fcm_spexc", "fcm_volexc1.dsm", Environment.NewLine);
            }

            // Same three commands again for file-system support, using the fs pool and volume
            // names.
            if (configureFs == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, define a stgpool and volume for file system support              */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("define stgpool      {0} disk{1}", "fcm_spfs", Environment.NewLine);
                sb.AppendFormat("define spacetrigger stg stgpool={0}{1}", "fcm_spfs", Environment.NewLine);
                sb.AppendFormat("define volume       {0} {1} formatsize=100{2}", "fcm_spfs", "fcm_volfs1.dsm", Environment.NewLine);
            }

            // Each domain block defines the domain, policy set and management class, assigns the
            // default class, defines the copy group, then validates before activating; the domain
            // name is reused later as the domain= of the matching node.
            if (configureSql == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, create policy domains for the dp components for sql              */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("define domain       {0}{1}", "fcm_pdsql", Environment.NewLine);
                sb.AppendFormat("define policy       {0} standard{1}", "fcm_pdsql", Environment.NewLine);
                sb.AppendFormat("define mgmt         {0} standard standard{1}", "fcm_pdsql", Environment.NewLine);
                sb.AppendFormat("assign defmgmtclass {0} standard standard{1}", "fcm_pdsql", Environment.NewLine);
                // The version and retention numbers are fixed in the text and identical across all
                // three features.
                sb.AppendFormat("define copygr       {0} standard standard standard dest={1} verexists=2 verdeleted=1 retextra=30 retonly=60{2}", "fcm_pdsql", "fcm_spsql", Environment.NewLine);
                sb.AppendFormat("validate policy     {0} standard{1}", "fcm_pdsql", Environment.NewLine);
                sb.AppendFormat("activate policy     {0} standard{1}", "fcm_pdsql", Environment.NewLine);
            }

            if (configureExchange == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, create policy domains for the dp components exchange             */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("define domain       {0}{1}", "fcm_pdexc", Environment.NewLine);
                sb.AppendFormat("define policy       {0} standard{1}", "fcm_pdexc", Environment.NewLine);
                sb.AppendFormat("define mgmt         {0} standard standard{1}", "fcm_pdexc", Environment.NewLine);
                sb.AppendFormat("assign defmgmtclass {0} standard standard{1}", "fcm_pdexc", Environment.NewLine);
                sb.AppendFormat("define copygr       {0} standard standard standard dest={1} verexists=2 verdeleted=1 retextra=30 retonly=60{2}", "fcm_pdexc", "fcm_spexc", Environment.NewLine);
                sb.AppendFormat("validate policy     {0} standard{1}", "fcm_pdexc", Environment.NewLine);
                sb.AppendFormat("activate policy     {0} standard{1}", "fcm_pdexc", Environment.NewLine);
            }

            if (configureFs == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, create policy domains for the file system support                */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("define domain       {0}{1}", "fcm_pdfs", Environment.NewLine);
                sb.AppendFormat("define policy       {0} standard{1}", "fcm_pdfs", Environment.NewLine);
                sb.AppendFormat("define mgmt         {0} standard standard{1}", "fcm_pdfs", Environment.NewLine);
                sb.AppendFormat("assign defmgmtclass {0} standard standard{1}", "fcm_pdfs", Environment.NewLine);
                sb.AppendFormat("define copygr       {0} standard standard standard dest={1} verexists=2 verdeleted=1 retextra=30 retonly=60{2}", "fcm_pdfs", "fcm_spfs", Environment.NewLine);
                sb.AppendFormat("validate policy     {0} standard{1}", "fcm_pdfs", Environment.NewLine);
                sb.AppendFormat("activate policy     {0} standard{1}", "fcm_pdfs", Environment.NewLine);
            }


            // The VSS node section appears when configureExchange or configureFs is true, or when
            // configureSql is true together with bConfigureSqlVSS. Example: configureSql true,
            // bConfigureSqlVSS false, others false skips it, and nodeNameVss then appears nowhere
            // in the macro.
            if (configureFs == true || configureExchange == true ||
                (configureSql == true && bConfigureSqlVSS != false))

            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, register node for the vss requestor                              */");
                sb.AppendLine(@"/* Do not change T_3_m_p_P_w if the configuration wizard is running the macro  */");
                sb.AppendLine(@"/* The wizard uses this value in several other places and they must all match  */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                // The same tempPw string is written into every register and update line in the
                // macro, for the VSS node and for every other node.
                sb.AppendFormat("register node {0} {1}{2}", nodeNameVss, tempPw, Environment.NewLine);
                sb.AppendFormat("update node {0} {1} backdelete=yes forcep=yes{2}", nodeNameVss, tempPw, Environment.NewLine);

            }

            // The sql node registers into fcm_pdsql, which the same flag emitted earlier in the
            // policy section.
            if (configureSql == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, register a sql node                                              */");
                sb.AppendLine(@"/* Do not change T_3_m_p_P_w if the configuration wizard is running the macro  */");
                sb.AppendLine(@"/* The wizard uses this value in several other places and they must all match  */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                // domain= places the node in fcm_pdsql when it is registered; the update line
                // repeats that domain and adds backdelete=yes and forcep=yes.
                sb.AppendFormat("register node {0} {1} domain={2}{3}",
                    nodeNameSql,
                    tempPw,
                    "fcm_pdsql",
                    Environment.NewLine);

                sb.AppendFormat("update node {0} {1} backdelete=yes domain={2} forcep=yes{3}",
                    nodeNameSql,
                    tempPw,
                    "fcm_pdsql",
                    Environment.NewLine);

                // The VSS node gets proxy rights on the sql node only when bConfigureSqlVSS is
                // true, the same sql condition that registered nodeNameVss above.
                if (bConfigureSqlVSS == true)
                {
                    sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameSql, nodeNameVss, Environment.NewLine);
                }

                /*
                     * AlwaysOn options
                    */
                if (!String.IsNullOrWhiteSpace(nodeNameAlwaysOn))
                {
                    // Runs only when nodeNameAlwaysOn has non-whitespace text. That node joins
                    // fcm_pdsql and always grants proxy to nodeNameSql, plus nodeNameVss when
                    // bConfigureSqlVSS is true.
                    sb.AppendLine();
                    sb.AppendLine(@"/*=============================================================================*/");
                    sb.AppendLine(@"/* If needed, register the AlwaysOn node                                       */");
                    sb.AppendLine(@"/* Do not change T_3_m_p_P_w if the configuration wizard is running the macro  */");
                    sb.AppendLine(@"/* The wizard uses this value in several other places and they must all match  */");
                    sb.AppendLine(@"/*=============================================================================*/");
                    sb.AppendLine();
                    sb.AppendFormat("register node {0} {1} domain={2}{3}",
                        nodeNameAlwaysOn,
                        tempPw,
                        "fcm_pdsql",
                        Environment.NewLine);

                    sb.AppendFormat("update node {0} {1} backdelete=yes domain={2} forcep=yes{3}",
                        nodeNameAlwaysOn,
                        tempPw,
                        "fcm_pdsql",
                        Environment.NewLine);

                    if (bConfigureSqlVSS == true)
                    {
                        sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameAlwaysOn, nodeNameVss, Environment.NewLine);
                    }
                    sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameAlwaysOn, nodeNameSql, Environment.NewLine);
                }

                /*
                     * VE options
                    */
                if (!String.IsNullOrWhiteSpace(nodeNameVeBackup) && !String.IsNullOrEmpty(nodeNameVeBackup))
                {
                    // Runs only for a non-blank nodeNameVeBackup. Unlike the other nodes it is
                    // neither registered nor updated here; the macro only grants proxy rights
                    // targeting it, to nodeNameSql always and to nodeNameVss when bConfigureSqlVSS
                    // is true.
                    sb.AppendLine();
                    sb.AppendLine(@"/*=============================================================================*/");
                    sb.AppendLine(@"/* If needed, grant nodeNameVss node to proxy to VE Node                       */");
                    sb.AppendLine(@"/*=============================================================================*/");
                    sb.AppendLine();

                    if (bConfigureSqlVSS == true)
                    {
                        sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameVeBackup, nodeNameVss, Environment.NewLine);
                    }
                    sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameVeBackup, nodeNameSql, Environment.NewLine);
                }

            }

            // Unlike the sql node, the exc node always grants proxy to nodeNameVss, which matches
            // configureExchange alone being enough to register the VSS node above.
            if (configureExchange == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, register an exchange node                                        */");
                sb.AppendLine(@"/* Do not change T_3_m_p_P_w if the configuration wizard is running the macro  */");
                sb.AppendLine(@"/* The wizard uses this value in several other places and they must all match  */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("register node {0} {1} domain={2}{3}",
                    nodeNameExc,
                    tempPw,
                    "fcm_pdexc",
                    Environment.NewLine);

                sb.AppendFormat("update node {0} {1} backdelete=yes domain={2} forcep=yes{3}",
                    nodeNameExc,
                    tempPw,
                    "fcm_pdexc",
                    Environment.NewLine);

                sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameExc, nodeNameVss, Environment.NewLine);

                // The common node is optional and needs non-blank text; it joins fcm_pdexc and
                // grants proxy to both nodeNameVss and nodeNameExc, so it is emitted after the exc
                // node it names.
                if (!String.IsNullOrEmpty(nodeNameCommon) && !String.IsNullOrWhiteSpace(nodeNameCommon))
                {
                    sb.AppendLine();
                    sb.AppendLine(@"/*=============================================================================*/");
                    sb.AppendLine(@"/* If needed, register a common backup node                                    */");
                    sb.AppendLine(@"/* Do not change T_3_m_p_P_w if the configuration wizard is running the macro  */");
                    sb.AppendLine(@"/* The wizard uses this value in several other places and they must all match  */");
                    sb.AppendLine(@"/*=============================================================================*/");
                    sb.AppendLine();
                    sb.AppendFormat("register node {0} {1} domain={2}{3}",
                        nodeNameCommon,
                        tempPw,
                        "fcm_pdexc",
                        Environment.NewLine);

                    sb.AppendFormat("update node {0} {1} backdelete=yes domain={2} forcep=yes{3}",
                        nodeNameCommon,
                        tempPw,
                        "fcm_pdexc",
                        Environment.NewLine);

                    sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameCommon, nodeNameVss, Environment.NewLine);
                    sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameCommon, nodeNameExc, Environment.NewLine);
                }

            }


            // The file-system node joins fcm_pdfs and, like the exc node, always grants proxy to
            // nodeNameVss.
            if (configureFs == true)
            {
                sb.AppendLine();
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine(@"/* If needed, register an File System node                                     */");
                sb.AppendLine(@"/* Do not change T_3_m_p_P_w if the configuration wizard is running the macro  */");
                sb.AppendLine(@"/* The wizard uses this value in several other places and they must all match  */");
                sb.AppendLine(@"/*=============================================================================*/");
                sb.AppendLine();
                sb.AppendFormat("register node {0} {1} domain={2}{3}",
                    nodeNameFs,
                    tempPw,
                    "fcm_pdfs",
                    Environment.NewLine);

                sb.AppendFormat("update node {0} {1} backdelete=yes domain={2} forcep=yes{3}",
                    nodeNameFs,
                    tempPw,
                    "fcm_pdfs",
                    Environment.NewLine);

                sb.AppendFormat("grant proxynode target={0} agent={1}{2}", nodeNameFs, nodeNameVss, Environment.NewLine);
            }



            // The closing banner is added unconditionally, so even a call with every flag false
            // returns a non-empty macro.
            sb.AppendLine();
            sb.AppendLine(@"/*=============================================================================*/");
            sb.AppendLine(@"/* End of macro                                                                */");
            sb.AppendLine(@"/*=============================================================================*/");
            sb.AppendLine();
            // Returns the whole macro as one string with Environment.NewLine line endings
            // throughout, since both AppendLine and the format strings use it.
            return sb.ToString();

        }
    }
}
