// Stand-in for the decryption hook that UserSqlBackup calls before its config query, defined nowhere
// in the source. By its name it registers decryption for the whole assembly: the source here holds its
// strings in the clear, the SQL options come back from the query in the clear, and the owner's rules
// forbid writing a decoder, so it registers nothing. Compiled into Fm.Ux.
namespace Valmebex.Ux.Common.Helper
{
    public static class Common
    {
        public static void RegisterWholeAssemblyDataProtectionDecrypt()
        {
        }
    }
}
