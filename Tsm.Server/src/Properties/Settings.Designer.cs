namespace Tsm.Server.Properties
{


  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
  internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
  {
    private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

    public static Settings Default
    {
      get { return defaultInstance; }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("default")]
    public string ServerName
    {
      get
      {
        return ((string)(this["ServerName"]));
      }
      set
      {
        this["ServerName"] = value;
      }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("1500")]
    public string ServerPort
    {
      get
      {
        return ((string)(this["ServerPort"]));
      }
      set
      {
        this["ServerPort"] = value;
      }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("admin")]
    public string Id
    {
      get
      {
        return ((string)(this["Id"]));
      }
      set
      {
        this["Id"] = value;
      }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("admin")]
    public string Pa
    {
      get
      {
        return ((string)(this["Pa"]));
      }
      set
      {
        this["Pa"] = value;
      }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("tsmserverx64")]
    public string ServerAddress
    {
      get
      {
        return ((string)(this["ServerAddress"]));
      }
      set
      {
        this["ServerAddress"] = value;
      }
    }
  }
}
