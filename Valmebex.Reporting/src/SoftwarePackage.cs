#region Header

// SoftwarePackage.cs - Fm

#endregion Header

#region Using Directives

using System;
using Valmebex.Diagnostics.Tracing;

#endregion Using Directives

namespace Valmebex.Reporting
{
  /// <summary>
  /// One report row: the short computer name, a product or language-pack name, its version, and a
  /// localized description.
  /// </summary>
  public class SoftwarePackage
  {
    public string Computer { get; set; }
    public string Name { get; set; }
    public string Version { get; set; }
    public string Description { get; set; }
  }
}
