using Microsoft.ManagementConsole;

namespace Valmebex.Ux
{
    /// <summary>
    /// The Learning node: its page is the help topic it is given.
    /// </summary>
    [NodeType("{9E2D4A17-3B6C-4F85-A1D2-7C8E0F4B6A93}", Description = "Learning")]
    public class LearningScopeNode : WebPageScopeNode
    {
        public LearningScopeNode()
            : base(Resources.Messages.FmString.Learning, null)
        {
        }
    }
}
