// Stand-in for System.Management.Automation (PowerShell's engine assembly): only the members
// this project calls. Inside pwsh the real assembly takes its place by name.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace System.Management.Automation
{
    public class PSObject
    {
        object _base;
        readonly string _text;
        bool _adapted;
        readonly PSMemberInfoCollection<PSPropertyInfo> _properties = new PSMemberInfoCollection<PSPropertyInfo>();

        public PSObject() : this(PSCustomObject.SelfInstance)
        {
        }

        public PSObject(object obj)
        {
            _base = obj ?? throw new ArgumentNullException(nameof(obj));
            foreach (var t in Pwsh.TypeNamesOf(obj.GetType()))
                TypeNames.Add(t);
        }

        // A deserialised object: its type names and note properties are added by the reader.
        internal PSObject(object obj, string text)
        {
            _base = obj ?? PSCustomObject.SelfInstance;
            _text = text;
            _adapted = true;
        }

        internal void Rehydrate(object obj) => _base = obj;

        public object BaseObject => _base is PSObject p ? p.BaseObject : _base;

        public object ImmediateBaseObject => _base;

        public Collection<string> TypeNames { get; } = new Collection<string>();

        // Note properties, then the public properties of the base object.
        public PSMemberInfoCollection<PSPropertyInfo> Properties
        {
            get
            {
                if (!_adapted)
                {
                    _adapted = true;
                    // Here reflection lists only public properties, static ones included, and no
                    // fields. PowerShell's adapter also shows public fields as properties and
                    // leaves static members out.
                    if (!(_base is PSCustomObject))
                        foreach (var pi in _base.GetType().GetProperties().Where(pi => pi.CanRead && pi.GetIndexParameters().Length == 0))
                            _properties.Add(new PSProperty(pi, _base));
                }
                return _properties;
            }
        }

        public override string ToString() => _text ?? _base.ToString();
    }

    public class PSCustomObject
    {
        internal static readonly PSCustomObject SelfInstance = new PSCustomObject();

        private PSCustomObject()
        {
        }

        public override string ToString() => "";
    }

    public abstract class PSMemberInfo
    {
        public string Name { get; protected set; }

        public abstract object Value { get; set; }
    }

    public abstract class PSPropertyInfo : PSMemberInfo
    {
        public abstract bool IsGettable { get; }

        public abstract bool IsSettable { get; }
    }

    public class PSNoteProperty : PSPropertyInfo
    {
        public PSNoteProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public override object Value { get; set; }

        public override bool IsGettable => true;

        public override bool IsSettable => true;
    }

    public class PSProperty : PSPropertyInfo
    {
        readonly PropertyInfo _property;
        readonly object _target;

        internal PSProperty(PropertyInfo property, object target)
        {
            Name = property.Name;
            _property = property;
            _target = target;
        }

        public override object Value
        {
            get => _property.GetValue(_target, null);
            set => _property.SetValue(_target, value, null);
        }

        public override bool IsGettable => _property.CanRead;

        public override bool IsSettable => _property.CanWrite;
    }

    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSMemberInfo
    {
        readonly List<T> _members = new List<T>();

        public T this[string name] => _members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A second member with an existing name is appended, and the indexer then returns the
        /// first one. PowerShell's collection throws when a member by that name already exists.
        /// </summary>
        public void Add(T member) => _members.Add(member);

        public ReadOnlyPSMemberInfoCollection<T> Match(string name) =>
            new ReadOnlyPSMemberInfoCollection<T>(_members.Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)).ToList());

        public IEnumerator<T> GetEnumerator() => _members.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ReadOnlyPSMemberInfoCollection<T> : IEnumerable<T> where T : PSMemberInfo
    {
        readonly List<T> _members;

        internal ReadOnlyPSMemberInfoCollection(List<T> members) => _members = members;

        public int Count => _members.Count;

        public T this[int index] => _members[index];

        public IEnumerator<T> GetEnumerator() => _members.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
