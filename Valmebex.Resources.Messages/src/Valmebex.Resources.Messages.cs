/*
 * Exposes localized message strings from an embedded resource named
 * Valmebex.Resources.Messages.FmMessage through static read-only properties of FmMessage. Every
 * property goes through the single ResourceManager property, which builds the manager on first use
 * and then reuses it, and passes the static Culture value to GetString. Keys come in sets of four
 * per message code, with the suffixes _EXPLAIN, _SYSACT, _TEXT and _URESP, for the codes FMM50001
 * through FMM50013. No call order is required: the manager is created on demand, and setting
 * Culture at any time affects later lookups.
 */
namespace Valmebex.Resources.Messages {
    /// <summary>
    ///   文字列等を強い型付けするためのリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスによって ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FmMessage {
        
        /// <summary>
        /// Cached manager shared by every property in the class; it stays null until the
        /// ResourceManager getter first runs and is never reset afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call. While it is null, ResourceManager falls back to
        /// the calling thread's CurrentUICulture. Because the field is static, once it is set it
        /// applies to lookups from all threads.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The internal constructor keeps code outside this assembly from creating instances. Every
        /// member is static, so an instance would expose nothing. The suppression attribute
        /// silences the analyzer warning that nothing calls this constructor.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FmMessage() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the first access builds the manager, and later accesses skip this
                // branch and return the cached one.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded .resources name in this assembly,
                    // which is the namespace plus the class name. If it does not match, the
                    // constructor still succeeds, because ResourceManager loads resource sets
                    // lazily. The failure appears later, when the first GetString throws
                    // MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valmebex.Resources.Messages.FmMessage", typeof(FmMessage).Assembly);
                    // Going through a local means the field is only ever assigned a fully
                    // constructed manager.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてについて、現在のスレッドの CurrentUICulture プロパティをオーバーライドします
        ///   この強い型付きリソース クラスを使用して、このリソース クラスを検索します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting null returns lookups to the thread's CurrentUICulture. Setting a specific
            // culture, for example ja-JP, makes GetString try ja-JP, then ja, then the neutral
            // resources, following ResourceManager's fallback chain.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property performs a fresh lookup on every read, so a change to Culture takes effect
        /// on the next read. Nothing is cached here beyond ResourceManager's own resource sets.
        /// GetString returns null when the key is absent from every culture in the fallback chain.
        /// </summary>
        public static string FMM50001E_EXPLAIN {
            get {
                // The key string is spelled exactly like the property name. If an entry in the
                // .resx is renamed while this literal stays the same, the lookup returns null
                // rather than failing at compile time.
                return ResourceManager.GetString("FMM50001E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50001E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50001E_SYSACT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four keys of a code are independent entries, so a missing _TEXT entry does not
        /// prevent the _EXPLAIN or _SYSACT strings of the same code from resolving.
        /// </summary>
        public static string FMM50001E_TEXT {
            get {
                return ResourceManager.GetString("FMM50001E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50001E_URESP {
            get {
                return ResourceManager.GetString("FMM50001E_URESP", resourceCulture);
            }
        }
        
        /// <summary>
        /// Worked example: reading FMM50002E_TEXT while Culture is null, on a thread whose
        /// CurrentUICulture is en-US. The lookup tries "FMM50002E_TEXT" in en-US, then en, then the
        /// neutral resources, and returns the first match it finds.
        /// </summary>
        public static string FMM50002E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50002E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50002E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50002E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50002E_TEXT {
            get {
                return ResourceManager.GetString("FMM50002E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50002E_URESP {
            get {
                return ResourceManager.GetString("FMM50002E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50003E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50003E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50003E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50003E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50003E_TEXT {
            get {
                return ResourceManager.GetString("FMM50003E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50003E_URESP {
            get {
                return ResourceManager.GetString("FMM50003E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50004E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50004E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50004E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50004E_SYSACT", resourceCulture);
            }
        }
        
        /// <summary>
        /// If the resource stored under this key is not a string, GetString throws
        /// InvalidOperationException instead of returning null, so the .resx entry must be a string
        /// value.
        /// </summary>
        public static string FMM50004E_TEXT {
            get {
                return ResourceManager.GetString("FMM50004E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50004E_URESP {
            get {
                return ResourceManager.GetString("FMM50004E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50005E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50005E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50005E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50005E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50005E_TEXT {
            get {
                return ResourceManager.GetString("FMM50005E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50005E_URESP {
            get {
                return ResourceManager.GetString("FMM50005E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50006E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50006E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50006E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50006E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50006E_TEXT {
            get {
                return ResourceManager.GetString("FMM50006E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50006E_URESP {
            get {
                return ResourceManager.GetString("FMM50006E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50007I_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50007I_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50007I_SYSACT {
            get {
                return ResourceManager.GetString("FMM50007I_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50007I_TEXT {
            get {
                return ResourceManager.GetString("FMM50007I_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50007I_URESP {
            get {
                return ResourceManager.GetString("FMM50007I_URESP", resourceCulture);
            }
        }
        
        /// <summary>
        /// From here the codes return to the E suffix. Each getter still differs from the others
        /// only in the key literal passed to GetString.
        /// </summary>
        public static string FMM50008E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50008E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50008E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50008E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50008E_TEXT {
            get {
                return ResourceManager.GetString("FMM50008E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50008E_URESP {
            get {
                return ResourceManager.GetString("FMM50008E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50009E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50009E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50009E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50009E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50009E_TEXT {
            get {
                return ResourceManager.GetString("FMM50009E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50009E_URESP {
            get {
                return ResourceManager.GetString("FMM50009E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50010E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50010E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50010E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50010E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50010E_TEXT {
            get {
                return ResourceManager.GetString("FMM50010E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50010E_URESP {
            get {
                return ResourceManager.GetString("FMM50010E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50011E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50011E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50011E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50011E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50011E_TEXT {
            get {
                return ResourceManager.GetString("FMM50011E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50011E_URESP {
            get {
                return ResourceManager.GetString("FMM50011E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50012E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50012E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50012E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50012E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50012E_TEXT {
            get {
                return ResourceManager.GetString("FMM50012E_TEXT", resourceCulture);
            }
        }
        
        public static string FMM50012E_URESP {
            get {
                return ResourceManager.GetString("FMM50012E_URESP", resourceCulture);
            }
        }
        
        public static string FMM50013E_EXPLAIN {
            get {
                return ResourceManager.GetString("FMM50013E_EXPLAIN", resourceCulture);
            }
        }
        
        public static string FMM50013E_SYSACT {
            get {
                return ResourceManager.GetString("FMM50013E_SYSACT", resourceCulture);
            }
        }
        
        public static string FMM50013E_TEXT {
            get {
                return ResourceManager.GetString("FMM50013E_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        /// FMM50013E_URESP is the last and highest key exposed here. A lookup for any code beyond
        /// 50013 has to go through ResourceManager.GetString directly with its key string, since
        /// there is no property for it.
        /// </summary>
        public static string FMM50013E_URESP {
            get {
                return ResourceManager.GetString("FMM50013E_URESP", resourceCulture);
            }
        }
    }
}
