/*
 * Carries the VMC host, user and password that Save passes to saveBAOptions.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dp.Client
{
    public class BaOptions
    {
        public string VMCHost { set; get; }
        public string VMCUser { set; get; } 
        public string VMCPassword { set; get; }
    }
}
