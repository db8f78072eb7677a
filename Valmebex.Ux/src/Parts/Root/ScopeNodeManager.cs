/*
 * Keeps one shared set of UI state (the root scope node, a list of tree-view root nodes and a
 * screenshot form) behind static members, and answers lookups over it. Scope-node lookups by id
 * flatten the tree from RootNode on every call through ScopeNodeList and scan the result in order.
 * Ancestor lookups instead climb Parent links and compare runtime type names. Computer, credential
 * and account queries mostly pass straight through to ComputerManager; the scope-node versions
 * first resolve the enclosing computer node. RootNode and TreeNodes must be assigned before the id
 * lookups can find anything, and most lookups trace exceptions and return null or a partial list
 * instead of throwing.
 */
using Valmebex.Ux.BaseClasses;
using Valmebex.Ux.Workloads.Common.Forms;
using Valmebex.Ux.Workloads.Common.Objects;
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Windows.Forms;
using Valmebex.Diagnostics.Tracing;
using Fm_Model = Valmebex.Model;

namespace Valmebex.Ux.Parts.Root
{    
    /// <summary>
    /// Singleton holder: the only instance is the private static one, and every public member is
    /// static and reaches its fields through it, so all callers share the same root node, tree-node
    /// list and screenshot form.
    /// </summary>
    public sealed class ScopeNodeManager : IDisposable
    {
        /// <summary>
        /// Created once when the type is first used; the private constructor keeps any other
        /// instance from being made.
        /// </summary>
        static readonly ScopeNodeManager _instance = new ScopeNodeManager();
        /// <summary>
        /// Replaced with a new form when the previous one has been closed and disposed; see
        /// ShowScreenshotModelessDialog.
        /// </summary>
        FormScreenShot _formScreenShot = new FormScreenShot();
        /// <summary>
        /// Filled by whoever assigns TreeNodes; GetTreeNode, GetComputerNode and GetComputerNodes
        /// read only this list.
        /// </summary>
        List<TvRootNode> _treeNodes = new List<TvRootNode>();
        private RootScopeNode _rootNode;

        private ScopeNodeManager()
        {
            Tm.TraceEnter(Tm.TraceFm);
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Because the static field keeps the instance reachable, this finalizer runs at shutdown
        /// at the earliest.
        /// </summary>
        ~ScopeNodeManager()
        {
            _formScreenShot.Dispose();
        }

        /// <summary>
        /// Disposes the current screenshot form only; the root node and tree-node list stay in
        /// place.
        /// </summary>
        public void Dispose()
        {
            _formScreenShot.Dispose();
        }

        /// <summary>
        /// Start of every scope-node walk: GetScopeNodeList begins here, so lookups by id find
        /// nothing until this is set.
        /// </summary>
        public static RootScopeNode RootNode
        {
            get { return _instance._rootNode; }
            set { _instance._rootNode = value; }
        }

        /// <summary>
        /// The setter swaps in a whole new list; each lookup uses whichever list is current when it
        /// runs.
        /// </summary>
        public static List<TvRootNode> TreeNodes
        {
            get { return _instance._treeNodes; }
            set { _instance._treeNodes = value; }
        }

        /// <summary>
        /// Resolves the local machine's node id through ComputerManager and looks that id up
        /// through ComputerManager again, without touching the scope tree.
        /// </summary>
        internal static Fm_Model.IComputer GetLocalComputerIComputer()
        {
            var guid = ComputerManager.GetLocalComputerNodeInstanceId();
            var icomputer = ComputerManager.GetIComputer(guid);
            return icomputer;            
        }

        /// <summary>
        /// Unlike GetLocalComputerIComputer, this searches the scope tree, so it returns null if
        /// the local computer has no ComputerScopeNode under RootNode.
        /// </summary>
        internal static ComputerScopeNode GetLocalComputerScopeNode()
        {
            var guid = ComputerManager.GetLocalComputerNodeInstanceId();
            var computerScopeNode = GetComputerScopeNode(guid);
            return computerScopeNode;
        }

        internal static bool IsLocalComputer(string computerName)
        {
            var isLocalComputer = ComputerManager.IsLocalComputer(computerName);
            return isLocalComputer;
        }

        internal static Fm_Model.IComputer GetIComputer(string computerName)
        {
            var icomputer = ComputerManager.GetIComputer(computerName);
            return icomputer;
        }

        /// <summary>
        /// Returns null, not an empty list, when the node has no computer or the lookup throws;
        /// otherwise a list with exactly one entry.
        /// </summary>
        internal static List<Fm_Model.IComputer> GetIComputerList(FmScopeNode fmScopeNode)
        {
            List<Fm_Model.IComputer> icomputers = null;

            try
            {
                var icomputer = GetIComputer(fmScopeNode);

                if (icomputer != null)
                {
                    icomputers = new List<Fm_Model.IComputer>();
                    icomputers.Add(icomputer);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return icomputers;
        }

        /// <summary>
        /// Climbs from the given node to its enclosing ComputerScopeNode and asks ComputerManager
        /// for that node's computer, so every node below one computer maps to the same computer.
        /// Null input returns null; a node with no computer ancestor makes the NodeInstanceId read
        /// throw, and the catch turns that into null.
        /// </summary>
        internal static Fm_Model.IComputer GetIComputer(FmScopeNode fmScopeNode)
        {
            Fm_Model.IComputer icomputer = null;

            try
            {           
                if (fmScopeNode != null)
                {
                    var computerScopeNode = GetComputerScopeNode(fmScopeNode);
                    var nodeInstanceId = computerScopeNode.NodeInstanceId;
                    icomputer = ComputerManager.GetIComputer(nodeInstanceId);                    
                }                
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return icomputer;
        }

        /// <summary>
        /// The chain is id, then GetScopeNode, then the FmScopeNode overload, then ComputerManager.
        /// So the id may belong to any node below a computer, not only to the computer node itself.
        /// </summary>
        internal static Fm_Model.IComputer GetIComputer(Guid nodeInstanceId)
        {
            var icomputer = GetScopeNodeIComputer(nodeInstanceId);
            return icomputer;
        }

        internal static Fm_Model.IComputer GetScopeNodeIComputer(Guid NodeInstanceId)
        {
            Fm_Model.IComputer icomputer = null;

            try
            {
                var fmScopeNode = GetScopeNode(NodeInstanceId);
                icomputer = GetIComputer(fmScopeNode);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return icomputer;
        }

        /// <summary>
        /// Flattens the tree depth-first, adding each node just before its children. Example: Root
        /// with children A (holding A1) and B gives [Root, A, A1, B]. Nesting stops at six levels
        /// below the root, so deeper nodes never appear. The list is rebuilt on every call,
        /// including every read of ScopeNodeList. If an exception is thrown, the nodes collected so
        /// far are returned.
        /// </summary>
        internal static List<FmScopeNode> GetScopeNodeList()
        {
            Tm.TraceEnter(Tm.TraceFm);
            var scopeNodeList = new List<FmScopeNode>();

            try
            {
                scopeNodeList.Add((FmScopeNode)RootNode);

                foreach(FmScopeNode level01Node in RootNode.Children)
                {
                    // Process Level01Nodes

                    scopeNodeList.Add(level01Node);

                    foreach(FmScopeNode level02Node in level01Node.Children)
                    {
                        scopeNodeList.Add(level02Node);

                        foreach(FmScopeNode level03Node in level02Node.Children)
                        {
                            scopeNodeList.Add(level03Node);

                            foreach(FmScopeNode level04Node in level03Node.Children)
                            {
                                scopeNodeList.Add(level04Node);

                                foreach (FmScopeNode level05Node in level04Node.Children)
                                {
                                    scopeNodeList.Add(level05Node);

                                    foreach (FmScopeNode level06Node in level05Node.Children)
                                    {
                                        scopeNodeList.Add(level06Node);
                                    }
                                }
                            }
                        }                        
                    }
                }                
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            Tm.TraceReturn(Tm.TraceFm);
            return scopeNodeList;
        }     

        /// <summary>
        /// Scans a freshly built ScopeNodeList; the first node with a matching id wins, and null
        /// comes back when none matches or the walk throws.
        /// </summary>
        internal static FmScopeNode GetScopeNode(Guid NodeInstanceId)
        {            
            FmScopeNode fmScopeNode = null;

            try
            {
                foreach (FmScopeNode node in ScopeNodeList)
                {
                    if (node.NodeInstanceId == NodeInstanceId)
                    {                        
                        fmScopeNode = node;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }

            return fmScopeNode;
        }

        /// <summary>
        /// Checks the node with the given id itself first, then its descendants down to four levels
        /// below it, comparing NodeType with the requested type Guid. Returns null when the id is
        /// not found or nothing matches. There is no catch here, so exceptions reach the caller.
        /// </summary>
        internal static FmScopeNode GetScopeNodeChildByType(Guid NodeInstanceId, Guid childScopeNodeTypeGuid)
        {
            Tm.TraceEnter(Tm.TraceFm);

            FmScopeNode fmScopeNode = null;
            var fmScopeNodeParent = GetScopeNode(NodeInstanceId);

            if (fmScopeNodeParent != null)
            {
                if (fmScopeNodeParent.NodeType == childScopeNodeTypeGuid)
                {
                    fmScopeNode = fmScopeNodeParent;
                }
                else
                { 
                    // A match at this first level ends the whole search through its break.
                    foreach (FmScopeNode level01Node in fmScopeNodeParent.Children)
	                {
	                    if (level01Node.NodeType == childScopeNodeTypeGuid)
	                    {
	                        fmScopeNode = level01Node;
	                        break;
	                    }

	                    foreach (FmScopeNode level02Node in level01Node.Children)	                     
	                    {
	                        if (level02Node.NodeType == childScopeNodeTypeGuid)
	                        {
	                            fmScopeNode = level02Node;
	                            break;
	                        }

                            foreach (FmScopeNode level03Node in level02Node.Children)
	                        {
	                            if (level03Node.NodeType == childScopeNodeTypeGuid)
	                            {
	                                fmScopeNode = level03Node;
	                                break;
	                            }

                                foreach (FmScopeNode level04Node in level03Node.Children)
                                {
                                    if (level04Node.NodeType == childScopeNodeTypeGuid)
                                    {
                                        fmScopeNode = level04Node;
                                        break;
                                    }
                                }
                            }
	                    }
	                }
                }
            }

            Tm.TraceReturn(Tm.TraceFm);
            return fmScopeNode;
        }

        /// <summary>
        /// Climbs Parent links until it reaches a node whose runtime type name is ComputerScopeNode
        /// or RootScopeNode, or a node without a parent. GetType().ToString() gives the full type
        /// name, compared ignoring case, so a subclass does not stop the climb. fmScopeNode must
        /// not be null, because GetType is called on it before the loop's null test.
        /// </summary>
        internal static ComputerScopeNode GetComputerScopeNode(FmScopeNode fmScopeNode)
        {
            ComputerScopeNode computerScopeNode = null;          
            var tempFmScopeNode = fmScopeNode;          
            var nodeType = tempFmScopeNode.GetType().ToString();           

            while (tempFmScopeNode != null &&
                   tempFmScopeNode.Parent != null &&
                   nodeType.Equals("Valmebex.Ux.ComputerScopeNode", StringComparison.OrdinalIgnoreCase) == false &&
                   nodeType.Equals("Valmebex.Ux.RootScopeNode", StringComparison.OrdinalIgnoreCase) == false)
            {
                tempFmScopeNode = tempFmScopeNode.Parent as FmScopeNode;
                nodeType = tempFmScopeNode.GetType().ToString();
            }            

            // A computer node passed in returns itself; stopping at the root or at a parentless
            // node of another type yields null.
            if (nodeType.Equals("Valmebex.Ux.ComputerScopeNode", StringComparison.OrdinalIgnoreCase) == true)
            {
                computerScopeNode = tempFmScopeNode as ComputerScopeNode;
            }

            return computerScopeNode;
        }

        /// <summary>
        /// Finds the nearest group node strictly above the given one, since the result must differ
        /// from the input. Example: a computer under group G returns G, while G itself returns
        /// null.
        /// </summary>
        internal static FmScopeNode GetGroupScopeNode(FmScopeNode fmScopeNode)
        {
            FmScopeNode groupScopeNode = null;
            var tempFmScopeNode = fmScopeNode;
            var nodeType = tempFmScopeNode.GetType().ToString();

            while (tempFmScopeNode != null &&                   
                   nodeType.Equals("Valmebex.Ux.GroupScopeNode", StringComparison.OrdinalIgnoreCase) == false &&
                   nodeType.Equals("Valmebex.Ux.RootScopeNode", StringComparison.OrdinalIgnoreCase) == false)
            {
                tempFmScopeNode = tempFmScopeNode.Parent as FmScopeNode;
                nodeType = tempFmScopeNode.GetType().ToString();
            }

            if (tempFmScopeNode != fmScopeNode && nodeType.Equals("Valmebex.Ux.GroupScopeNode", StringComparison.OrdinalIgnoreCase) == true)
            {
                groupScopeNode = tempFmScopeNode;
            }

            return groupScopeNode;
        }

        /// <summary>
        /// Unlike GetGroupScopeNode, the start node counts here: a group node passed in returns its
        /// own children, each cast with as to ComputerScopeNode. When the climb stops at the root
        /// without finding a group, the list stays empty.
        /// </summary>
        internal static List<ComputerScopeNode> GetGroupComputers(FmScopeNode fmScopeNode)
        {
            var computerScopeNodes = new List<ComputerScopeNode>();
            var tempFmScopeNode = fmScopeNode;
            var nodeType = tempFmScopeNode.GetType().ToString();

            while (tempFmScopeNode != null &&
                   nodeType.Equals("Valmebex.Ux.GroupScopeNode", StringComparison.OrdinalIgnoreCase) == false &&
                   nodeType.Equals("Valmebex.Ux.RootScopeNode", StringComparison.OrdinalIgnoreCase) == false)
            {
                tempFmScopeNode = tempFmScopeNode.Parent as FmScopeNode;
                nodeType = tempFmScopeNode.GetType().ToString();
            }

            if (nodeType.Equals("Valmebex.Ux.GroupScopeNode", StringComparison.OrdinalIgnoreCase) == true)
            {
                foreach(FmScopeNode scopeNode in tempFmScopeNode.Children)
                {
                    computerScopeNodes.Add(scopeNode as ComputerScopeNode);
                }                
            }
            
            return computerScopeNodes;
        }

        /// <summary>
        /// Scans the same flattened list as GetScopeNode but also requires NodeType to equal the
        /// fixed type Guid in computerGuid. A node with the right id but another type is therefore
        /// not returned.
        /// </summary>
        internal static ComputerScopeNode GetComputerScopeNode(Guid NodeInstanceId)
        {
            ComputerScopeNode computerScopeNode = null;
            var computerGuid = new Guid("DE48894F-010C-40d2-8918-6CAF5CFD1A0A");

            try
            {
                foreach (FmScopeNode node in ScopeNodeList)
                {
                    if (node.NodeType == computerGuid && node.NodeInstanceId == NodeInstanceId)
                    {                        
                        computerScopeNode = node as ComputerScopeNode;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return computerScopeNode;
        }

        /// <summary>
        /// Searches only the top level of TreeNodes; nodes nested inside those roots are not
        /// visited.
        /// </summary>
        internal static TvRootNode GetTreeNode(Guid NodeInstanceId)
        {           
            TvRootNode tvRootNode = null;

            try
            {
                foreach (TvRootNode node in TreeNodes)
                {
                    if (node.NodeInstanceId == NodeInstanceId)
                    {                        
                        tvRootNode = node;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return tvRootNode;
        }

        /// <summary>
        /// Looks through the TvComputerNodes of every root in TreeNodes; returns null when no id
        /// matches or the walk throws.
        /// </summary>
        internal static TvComputerNode GetComputerNode(Guid NodeInstanceId)
        {
            TvComputerNode tvComputerNode = null;

            try
            {
                foreach (TvRootNode rootNode in TreeNodes)
                {
                    foreach (TvComputerNode computerNode in rootNode.TvComputerNodes)
                    {
                        if (computerNode.NodeInstanceId == NodeInstanceId)
                        {                            
                            tvComputerNode = computerNode;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return tvComputerNode;
        }

        /// <summary>
        /// Collects computer nodes root by root, in TreeNodes order. Returns an empty list when
        /// there are none, and on failure whatever was gathered before the exception.
        /// </summary>
        internal static List<TvComputerNode> GetComputerNodes()
        {
            var tvComputerNodes = new List<TvComputerNode>();

            try
            {
                foreach (TvRootNode rootNode in TreeNodes)
                {
                    foreach (TvComputerNode computerNode in rootNode.TvComputerNodes)
                    {
                        tvComputerNodes.Add(computerNode);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return tvComputerNodes;
        }

        /// <summary>
        /// The three GetCredential overloads forward their arguments unchanged to the matching
        /// ComputerManager overloads.
        /// </summary>
        internal static PSCredential GetCredential(string computerName)
        {
            var credential = ComputerManager.GetCredential(computerName);
            return credential;
        }

        internal static PSCredential GetCredential(Guid nodeInstanceId)
        {
            var credential = ComputerManager.GetCredential(nodeInstanceId);
            return credential;
        }

        internal static PSCredential GetCredential(string userName, string password)
        {
            var credential = ComputerManager.GetCredential(userName, password);
            return credential;
        }

        /// <summary>
        /// Asks for the account and password of the node's computer under the given title and
        /// message; OK stores them on the computer (a blank password stores none).
        /// </summary>
        internal static DialogResult ShowCredentialDialog(FmScopeNode node, string title, string message)
        {
            // Starts as Cancel, so a failure before or while showing the prompt reports Cancel to
            // the caller.
            var returnValue = DialogResult.Cancel;
            try
            {
                // The computer is looked up by the node's own id; a null result makes the
                // Credential read below throw, and the method then returns Cancel.
                var computer = ComputerManager.GetIComputer(node.NodeInstanceId);
                // Prefills the account with the current credential's user name, or an empty string
                // when the computer has none. The account list is fetched fresh through
                // AccountNameList.
                var fcp = new FormCredentialPrompt
                {
                    Text = title,
                    Message = message,
                    UserNameList = AccountNameList,
                    DesiredUserAccount = computer.Credential != null ? computer.Credential.UserName : ""
                };
                // Shown through the node's snap-in console; only an OK result changes the stored
                // credential.
                returnValue = node.SnapIn.Console.ShowDialog(fcp);
                if (DialogResult.OK == returnValue)
                {
                    // A blank or whitespace-only password sets the credential to null; otherwise
                    // the chosen account and password go to GetCredential and the result replaces
                    // the old credential.
                    computer.Credential = string.IsNullOrWhiteSpace(fcp.Password) ? null : GetCredential(fcp.SelectedUserAccount, fcp.Password);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return returnValue;
        }

        internal static List<string> GetAccountNameList()
        {
            var accountNames = ComputerManager.GetAccountNameList();
            return accountNames;
        }

        /// <summary>
        /// Public, unlike its neighbours; these account, id and name lookups all forward straight
        /// to ComputerManager.
        /// </summary>
        public static string GetAccountNameByComputerName(string computerName)
        {
            var accountName = ComputerManager.GetAccountNameByComputerName(computerName);
            return accountName;
        }

        internal static string GetAccountNameByNodeInstanceId(Guid nodeInstanceId)
        {
            var accountName = ComputerManager.GetAccountNameByNodeInstanceId(nodeInstanceId);
            return accountName;
        }

        internal static Guid GetNodeInstanceId(string computerName)
        {
            var nodeInstanceId = ComputerManager.GetNodeInstanceId(computerName);
            return nodeInstanceId;
        }

        internal static string GetComputerName(Guid nodeInstanceId)
        {
            var computerName = ComputerManager.GetComputerName(nodeInstanceId);
            return computerName;
        }

        /// <summary>
        /// Instance method, so it is reachable only through the private singleton; it forwards to
        /// ComputerManager.
        /// </summary>
        string GetErrorMessage(List<ErrorRecord> errorRecords)
        {
            var errorMessage = ComputerManager.GetErrorMessage(errorRecords);
            return errorMessage;
        }

        /// <summary>
        /// Any exception from ComputerManager, including one raised at the await, is traced and
        /// becomes a null result, so callers must check for null.
        /// </summary>
        internal async static System.Threading.Tasks.Task<Fm_Model.IComputerDetails> GetIComputerDetailsAsync(Fm_Model.IComputer icomputer)
        {
            Fm_Model.IComputerDetails icomputerDetails = null;

            try
            {
                icomputerDetails = await ComputerManager.GetIComputerDetailsAsync(icomputer);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return icomputerDetails;
        }

        /// <summary>
        /// Same pattern: a failed lookup completes with null instead of a faulted task.
        /// </summary>
        internal async static System.Threading.Tasks.Task<string> GetWindowsDomain(PSCredential credential, string computerName)
        {
            string windowsDomain = null;

            try
            {
                windowsDomain = await ComputerManager.GetWindowsDomain(credential, computerName);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return windowsDomain;
        }

        /// <summary>
        /// Opens the screenshot form without blocking. If it is already open, it is closed and
        /// reopened at its previous location, so calling again moves it under a new owner.
        /// </summary>
        internal static void ShowScreenshotModelessDialog(IWin32Window parent = null)
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                // Int32.MinValue in both coordinates marks "no previous location", so only a real
                // saved position is restored below.
                var pointStart = new System.Drawing.Point(Int32.MinValue, Int32.MinValue);
                
                if (ScreenShotFormIsDisplayed == true)
                {
                    // Read before closing, because the form that Close is about to dispose holds
                    // the location.
                    pointStart = _instance._formScreenShot.Location;
                    CloseScreenshotModelessDialog();
                }

                // Windows Forms disposes a form shown with Show when it is closed, and a disposed
                // form cannot be shown again, so a new one replaces it.
                if(_instance._formScreenShot.IsDisposed)
                {
                    _instance._formScreenShot = null;
                    _instance._formScreenShot = new FormScreenShot();
                }

                // With a parent window, that window owns the form. Otherwise the root node's
                // snap-in console shows it, which needs RootNode to be set.
                if (parent != null)
                {
                    _instance._formScreenShot.Show(parent);
                }
                else
                {
                    RootNode.SnapIn.Console.Show(_instance._formScreenShot);
                }

                // Applied after Show, so the saved position overrides wherever the form was first
                // placed.
                if(pointStart.X!=Int32.MinValue && pointStart.Y!=Int32.MinValue)
                {
                    _instance._formScreenShot.Location = pointStart;
                }
            }
            catch(Exception ex)
            {
                Tm.TraceException(Tm.TraceFm,ex);
            }
            
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Does nothing when the form is closed; otherwise reopens it under the new parent at its
        /// current position.
        /// </summary>
        internal static void ReparentScreenshotModelessDialog(IWin32Window parent = null)
        {
            try
            {
                if (ScreenShotFormIsDisplayed == true)
                {
                    ScopeNodeManager.ShowScreenshotModelessDialog(parent);                    
                }                
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }

        /// <summary>
        /// Close disposes the form, and ShowScreenshotModelessDialog notices IsDisposed and creates
        /// a replacement.
        /// </summary>
        internal static void CloseScreenshotModelessDialog()
        {
            Tm.TraceEnter(Tm.TraceFm);

            try
            {
                _instance._formScreenShot.Close();
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            } 
           
            Tm.TraceReturn(Tm.TraceFm);
        }

        /// <summary>
        /// Read from a static on FormScreenShot, not from this class's form field.
        /// </summary>
        public static bool ScreenShotFormIsDisplayed
        {
            get { return FormScreenShot.IsDisplayed; }
        }

        /// <summary>
        /// Each read rebuilds the whole flattened list, so code that reads it repeatedly walks the
        /// tree each time.
        /// </summary>
        public static List<FmScopeNode> ScopeNodeList
        {
            get { return GetScopeNodeList(); }
        }
        /// <summary>
        /// Each read asks ComputerManager again for a new list.
        /// </summary>
        public static List<String> AccountNameList
        {
            get { return GetAccountNameList(); }
        }
    }
}
