/*
 * Prints one fixed notice pointing users to the MMC GUI, then exits; arguments are ignored.
 */
using System;

namespace tdpexc
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("The MFC GUI has been deprecated. Use the MMC GUI instead. It is available from the Windows Start menu.");
        }
    }
}
