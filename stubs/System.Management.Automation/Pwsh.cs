// Stand-in for System.Management.Automation (PowerShell's engine assembly): Mono has no PowerShell
// engine, so each pipeline is handed to pwsh in a separate process. The commands, parameters and
// modules go to pwsh on its standard input in pwsh's own serialisation (CliXml); pwsh runs them with
// its real engine and writes back, in the same form, the output objects, the error stream and any
// terminating error, which are read here into PSObjects and ErrorRecords.
// pwsh is: the file named by VALMEBEX_PWSH, else `pwsh` on PATH, else `dotnet pwsh` run in the
// folder holding .config/dotnet-tools.json above this assembly.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace System.Management.Automation
{
    internal static class Pwsh
    {
        const string Runner = @"
$i = [Management.Automation.PSSerializer]::Deserialize([Console]::In.ReadToEnd())
[IO.Directory]::SetCurrentDirectory($i[2])
$s = [Management.Automation.Runspaces.InitialSessionState]::CreateDefault()
if ($i[0].Count) { $s.ImportPSModule([string[]]$i[0]) }
$p = [PowerShell]::Create($s)
foreach ($c in $i[1]) {
  if ($c[1]) { $null = $p.AddScript($c[0], $c[2]) } else { $null = $p.AddCommand($c[0], $c[2]) }
  foreach ($a in $c[3]) { if ($a.Count -gt 1) { $null = $p.AddParameter($a[0], $a[1]) } else { $null = $p.AddParameter($a[0]) } }
}
try { $o = $p.Invoke() } catch {
  $e = $_.Exception; if ($e.InnerException) { $e = $e.InnerException }
  $x = if ($e.ErrorRecord) { $e.ErrorRecord } else { [Management.Automation.ErrorRecord]::new($e, $e.GetType().Name, 'NotSpecified', $null) }
}
[IO.File]::WriteAllText($i[3], [Management.Automation.PSSerializer]::Serialize(@{ o = $o; e = $p.Streams.Error; x = $x }, 1))
";

        internal static Collection<PSObject> Invoke(InitialSessionState iss, IEnumerable<Command> commands, ICollection<ErrorRecord> errors)
        {
            var file = Path.GetTempFileName();
            try
            {
                var x = new StringBuilder("<Objs Version=\"1.1.0.1\" xmlns=\"http://schemas.microsoft.com/powershell/2004/04\"><Obj><LST>");
                Write(x, iss?.Modules ?? new List<string>(), null, 1);
                x.Append("<Obj><LST>");
                foreach (var c in commands)
                {
                    x.Append("<Obj><LST>");
                    Write(x, c.CommandText, null, 0);
                    Write(x, c.IsScript, null, 0);
                    Write(x, c.UseLocalScope, null, 0);
                    x.Append("<Obj><LST>");
                    foreach (var p in c.Parameters)
                    {
                        x.Append("<Obj><LST>");
                        Write(x, p.Name, null, 0);
                        if (p.HasValue)
                            Write(x, p.Value, null, 2);
                        x.Append("</LST></Obj>");
                    }
                    x.Append("</LST></Obj></LST></Obj>");
                }
                x.Append("</LST></Obj>");
                Write(x, Environment.CurrentDirectory, null, 0);
                Write(x, file, null, 0);
                x.Append("</LST></Obj></Objs>");

                string stderr;
                using (var p = Process.Start(StartInfo("-NoLogo -NoProfile -NonInteractive -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes(Runner)))))
                {
                    var err = p.StandardError.ReadToEndAsync();
                    var output = p.StandardOutput.ReadToEndAsync();
                    var bytes = new UTF8Encoding(false).GetBytes(x.ToString());
                    p.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                    p.StandardInput.Close();
                    p.WaitForExit();
                    stderr = err.Result + output.Result;
                }

                if (new FileInfo(file).Length == 0)
                    throw new RuntimeException(stderr.Trim());
                var root = XDocument.Load(file).Root.Elements().First();
                var result = (Hashtable)((PSObject)Read(root, new Dictionary<string, List<string>>())).ImmediateBaseObject;
                if (result["e"] is PSObject e)
                    foreach (PSObject r in (IEnumerable)e.ImmediateBaseObject)
                        errors.Add(ToErrorRecord(r));
                if (result["x"] is PSObject thrown)
                {
                    var record = ToErrorRecord(thrown);
                    // Every terminating error surfaces as a RuntimeException that holds the
                    // rebuilt record. PowerShell run in-process throws the exception's own type,
                    // such as CommandNotFoundException.
                    throw new RuntimeException(record.ToString(), null, record);
                }
                var objects = new Collection<PSObject>();
                if (result["o"] is PSObject o)
                    foreach (var item in (IEnumerable)o.ImmediateBaseObject)
                        objects.Add(item == null ? null : item as PSObject ?? new PSObject(item));
                return objects;
            }
            finally
            {
                File.Delete(file);
            }
        }

        static ProcessStartInfo StartInfo(string args)
        {
            var exe = Environment.GetEnvironmentVariable("VALMEBEX_PWSH");
            var dir = "";
            if (string.IsNullOrEmpty(exe))
                exe = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
                    .Where(d => d.Length > 0).Select(d => Path.Combine(d, "pwsh")).FirstOrDefault(File.Exists);
            if (string.IsNullOrEmpty(exe))
            {
                dir = Path.GetDirectoryName(typeof(Pwsh).Assembly.Location);
                while (dir != null && !File.Exists(Path.Combine(dir, ".config", "dotnet-tools.json")))
                    dir = Path.GetDirectoryName(dir);
                exe = "dotnet";
                args = "pwsh " + args;
            }

            return new ProcessStartInfo(exe, args)
            {
                WorkingDirectory = dir ?? "",
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
        }

        // Writes one value as CliXml: primitives as themselves, a PSCredential with its password,
        // dictionaries and lists as their entries, other objects as their public properties.
        static void Write(StringBuilder x, object v, string name, int depth)
        {
            var n = name == null ? "" : " N=\"" + Encode(name) + "\"";
            string tag = null, text = null;
            switch (v)
            {
                case null: x.Append("<Nil" + n + " />"); return;
                case PSObject p when !(p.ImmediateBaseObject is PSCustomObject): Write(x, p.ImmediateBaseObject, name, depth); return;
                case string s: tag = "S"; text = s; break;
                case bool b: tag = "B"; text = b ? "true" : "false"; break;
                case int i: tag = "I32"; text = XmlConvert.ToString(i); break;
                case long l: tag = "I64"; text = XmlConvert.ToString(l); break;
                case uint u: tag = "U32"; text = XmlConvert.ToString(u); break;
                case double d: tag = "Db"; text = XmlConvert.ToString(d); break;
                case decimal m: tag = "D"; text = XmlConvert.ToString(m); break;
                case DateTime t: tag = "DT"; text = XmlConvert.ToString(t, XmlDateTimeSerializationMode.RoundtripKind); break;
                case Guid g: tag = "G"; text = g.ToString(); break;
                // An enum goes as its name string, so pwsh has to bind it by name. PowerShell's
                // own serializer writes an object carrying the enum's type names and its number.
                case Enum e: tag = "S"; text = e.ToString(); break;
                case SecureString ss:
                    var ptr = Marshal.SecureStringToGlobalAllocUnicode(ss);
                    try { tag = "SS"; text = BitConverter.ToString(Encoding.Unicode.GetBytes(Marshal.PtrToStringUni(ptr))).Replace("-", ""); }
                    finally { Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
                    break;
            }

            if (tag != null)
            {
                x.Append("<" + tag + n + ">" + Encode(text) + "</" + tag + ">");
                return;
            }

            if (depth <= 0)
            {
                Write(x, v.ToString(), name, 0);
                return;
            }

            var pso = v as PSObject;
            x.Append("<Obj" + n + "><TN>");
            foreach (var t in pso != null ? pso.TypeNames.Select(t => t.StartsWith("Deserialized.") ? t.Substring(13) : t) : TypeNamesOf(v.GetType()))
                x.Append("<T>" + Encode(t) + "</T>");
            x.Append("</TN><ToString>" + Encode(v.ToString()) + "</ToString>");
            if (v is IDictionary dict)
            {
                x.Append("<DCT>");
                foreach (DictionaryEntry en in dict)
                {
                    x.Append("<En>");
                    Write(x, en.Key, "Key", depth - 1);
                    Write(x, en.Value, "Value", depth - 1);
                    x.Append("</En>");
                }
                x.Append("</DCT>");
            }
            else if (v is IEnumerable list)
            {
                x.Append("<LST>");
                foreach (var item in list)
                    Write(x, item, null, depth - 1);
                x.Append("</LST>");
            }
            else
            {
                x.Append("<Props>");
                if (pso != null)
                    foreach (var pi in pso.Properties)
                        Write(x, pi.Value, pi.Name, depth - 1);
                else if (v is PSCredential c)
                {
                    Write(x, c.UserName, "UserName", 0);
                    Write(x, c.Password, "Password", 0);
                }
                else
                    foreach (var pi in v.GetType().GetProperties().Where(pi => pi.CanRead && pi.GetIndexParameters().Length == 0))
                    {
                        object value;
                        try { value = pi.GetValue(v, null); }
                        catch (Exception) { value = null; }
                        Write(x, value, pi.Name, depth - 1);
                    }
                x.Append("</Props>");
            }
            x.Append("</Obj>");
        }

        internal static IEnumerable<string> TypeNamesOf(Type t)
        {
            for (; t != null; t = t.BaseType)
                yield return t.FullName;
        }

        // pwsh's text encoding: XML escapes, and _xHHHH_ for control characters and '_'.
        static string Encode(string s)
        {
            var b = new StringBuilder();
            foreach (var c in s)
            {
                if (c < ' ' || c == '_' || c > '\uFFFD')
                    b.AppendFormat("_x{0:X4}_", (int)c);
                else if (c == '<' || c == '>' || c == '&' || c == '"')
                    b.Append(c == '<' ? "&lt;" : c == '>' ? "&gt;" : c == '&' ? "&amp;" : "&quot;");
                else
                    b.Append(c);
            }
            return b.ToString();
        }

        // Reads one CliXml element: an Obj becomes a PSObject with "Deserialized." type names and
        // its properties as note properties; primitives become their .NET values.
        static object Read(XElement e, Dictionary<string, List<string>> typeNames)
        {
            var s = e.Name.LocalName == "Obj" ? null : XmlConvert.DecodeName(e.Value);
            switch (e.Name.LocalName)
            {
                case "Nil": return null;
                case "S": case "SBK": case "XD": return s;
                case "B": return XmlConvert.ToBoolean(s);
                case "C": return (char)XmlConvert.ToUInt16(s);
                case "By": return XmlConvert.ToByte(s);
                case "SB": return XmlConvert.ToSByte(s);
                case "I16": return XmlConvert.ToInt16(s);
                case "U16": return XmlConvert.ToUInt16(s);
                case "I32": return XmlConvert.ToInt32(s);
                case "U32": return XmlConvert.ToUInt32(s);
                case "I64": return XmlConvert.ToInt64(s);
                case "U64": return XmlConvert.ToUInt64(s);
                case "Sg": return XmlConvert.ToSingle(s);
                case "Db": return XmlConvert.ToDouble(s);
                case "D": return XmlConvert.ToDecimal(s);
                case "DT": return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind);
                case "TS": return XmlConvert.ToTimeSpan(s);
                case "G": return new Guid(s);
                case "URI": return new Uri(s, UriKind.RelativeOrAbsolute);
                case "Version": return new Version(s);
                case "BA": return Convert.FromBase64String(s);
                case "Obj": break;
                // Elements not listed here, such as a Ref to an object met earlier, come back as
                // their text. PowerShell's deserializer hands back the referenced object instead.
                default: return s;
            }

            object value = null;
            var tn = new List<string>();
            var notes = new List<PSNoteProperty>();
            string text = null;
            foreach (var c in e.Elements())
            {
                switch (c.Name.LocalName)
                {
                    case "TN": typeNames[(string)c.Attribute("RefId") ?? ""] = tn = c.Elements().Select(t => t.Value).ToList(); break;
                    case "TNRef": tn = typeNames[(string)c.Attribute("RefId")]; break;
                    case "ToString": text = XmlConvert.DecodeName(c.Value); break;
                    case "Props":
                    case "MS":
                        notes.AddRange(c.Elements().Select(p => new PSNoteProperty(XmlConvert.DecodeName((string)p.Attribute("N")), Read(p, typeNames))));
                        break;
                    case "LST": case "IE": case "STK": case "QUE":
                        value = new ArrayList(c.Elements().Select(i => Read(i, typeNames)).ToList());
                        break;
                    case "DCT":
                        var h = new Hashtable();
                        foreach (var en in c.Elements())
                            h[Read(en.Elements().First(k => (string)k.Attribute("N") == "Key"), typeNames)] = Read(en.Elements().First(k => (string)k.Attribute("N") == "Value"), typeNames);
                        value = h;
                        break;
                    default: value = Read(c, typeNames); break;
                }
            }

            var o = new PSObject(value, text);
            foreach (var t in tn)
                o.TypeNames.Add("Deserialized." + t);
            foreach (var p in notes)
                o.Properties.Add(p);
            if (tn.FirstOrDefault() == typeof(CmdletInfo).FullName)
                o.Rehydrate(new CmdletInfo(Text(o, "Name"), Text(o, "ModuleName"), Text(o, "Definition")));
            return o;
        }

        static string Text(PSObject o, string name) => o?.Properties[name]?.Value?.ToString();

        static ErrorRecord ToErrorRecord(PSObject o)
        {
            var exception = o.Properties["Exception"]?.Value as PSObject;
            // The record's exception is a new RuntimeException carrying only the message, not the
            // exception type that pwsh raised. This differs from a record produced by an
            // in-process run.
            var record = new ErrorRecord(new RuntimeException(Text(exception, "Message") ?? o.ToString()), Text(o, "FullyQualifiedErrorId"),
                (ErrorCategory)(o.Properties["ErrorCategory_Category"]?.Value ?? 0), o.Properties["TargetObject"]?.Value);
            record.CategoryInfo.Activity = Text(o, "ErrorCategory_Activity") ?? "";
            record.CategoryInfo.Reason = Text(o, "ErrorCategory_Reason") ?? "";
            record.CategoryInfo.TargetName = Text(o, "ErrorCategory_TargetName") ?? "";
            record.CategoryInfo.TargetType = Text(o, "ErrorCategory_TargetType") ?? "";
            if (o.Properties["InvocationInfo"]?.Value is PSObject ii)
                record.InvocationInfo = new InvocationInfo { Line = Text(ii, "Line"), PositionMessage = Text(ii, "PositionMessage"), InvocationName = Text(ii, "InvocationName") };
            if (Text(o, "ErrorDetails_Message") is string details)
                record.ErrorDetails = new ErrorDetails(details);
            return record;
        }
    }
}
