/*
 * Keeps every item in SourceList and shows only those that pass the search text and the filter
 * rules, in the chosen sort order. The constructor, setting the search text, search property or
 * rules, and applying or removing a sort all call ApplyFilter, which rebuilds the shown items from
 * SourceList and raises a reset. FilterRule.GetValue reads each value by reflection for search,
 * filter and sort alike, turning numbers and tagged text into double, so FilterRule compares by
 * number, date or text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Valmebex.Common
{
    /// <summary>
    /// Grid source over <see cref="SourceList"/> that shows only the items matching the search
    /// text and filter rules, sortable by column. Text properties tagged with
    /// <see cref="FmFilterDataTypeAttribute"/> are compared and sorted as numbers.
    /// </summary>
    public class FmBindingList<T> : BindingList<T>
    {
        private string _searchFilter;
        private string _searchProperty;
        private FilterRuleList _filterRules;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;

        public FmBindingList() : this(new List<T>())
        {
        }

        /// <summary>
        /// The base gets its own empty list, filled by ApplyFilter; SourceList is a copy, so later
        /// changes to the passed list are not seen, and null gives an empty list.
        /// </summary>
        public FmBindingList(IList<T> list) : base(new List<T>())
        {
            SourceList = new List<T>(list ?? new List<T>());
            SortingEnabled = true;
            ApplyFilter();
        }

        /// <summary>
        /// All items, shown or not.
        /// </summary>
        public List<T> SourceList { get; }

        public bool SortingEnabled { get; set; }

        /// <summary>
        /// Shows only items whose <see cref="SearchProperty"/> (any property when unset) contains the text, any case.
        /// </summary>
        public string SearchFilter
        {
            get { return _searchFilter; }
            set { _searchFilter = value; ApplyFilter(); }
        }

        public string SearchProperty
        {
            get { return _searchProperty; }
            set { _searchProperty = value; ApplyFilter(); }
        }

        /// <summary>
        /// Shows only items matching every rule; null shows all.
        /// </summary>
        public FilterRuleList FilterRules
        {
            get { return _filterRules; }
            set { _filterRules = value; ApplyFilter(); }
        }

        protected override bool SupportsSortingCore => SortingEnabled;
        protected override bool IsSortedCore => _sortProperty != null;
        protected override PropertyDescriptor SortPropertyCore => _sortProperty;
        protected override ListSortDirection SortDirectionCore => _sortDirection;

        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            _sortProperty = property;
            _sortDirection = direction;
            ApplyFilter();
        }

        protected override void RemoveSortCore()
        {
            _sortProperty = null;
            ApplyFilter();
        }

        /// <summary>
        /// A new item is appended to SourceList whatever the index, and shown at the index even
        /// when it fails the filter, until the next ApplyFilter hides it.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            SourceList.Add(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // List.Remove drops the first item equal to the shown one, so with equal duplicates it
            // may not be the same instance.
            SourceList.Remove(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Clear empties SourceList too, so hidden items go as well as the shown ones.
            SourceList.Clear();
            base.ClearItems();
        }

        private void ApplyFilter()
        {
            var items = SourceList.Where(Matches);
            if (_sortProperty != null)
            {
                // OrderBy is stable, so items with equal keys keep their SourceList order.
                var comparer = Comparer<object>.Create(CompareValues);
                items = _sortDirection == ListSortDirection.Ascending
                    ? items.OrderBy(i => SortKey(i), comparer)
                    : items.OrderByDescending(i => SortKey(i), comparer);
            }
            // Matches and the sort run lazily; ToList evaluates them before Items is cleared, so
            // an exception leaves the shown items as they were.
            var shown = items.ToList();
            // Items is changed directly, not through Clear and Add, which are overridden to change
            // SourceList as well.
            Items.Clear();
            shown.ForEach(Items.Add);
            ResetBindings();
        }

        private object SortKey(T item)
        {
            // Reads the property named like the sort descriptor by reflection on the item's
            // runtime type; a name the type lacks sorts as null.
            return FilterRule.GetValue(item, _sortProperty.Name);
        }

        private bool Matches(T item)
        {
            if (!string.IsNullOrEmpty(_searchFilter))
            {
                // With no search property every public property of the item's runtime type is
                // tried, and the item passes if any one's text contains the search text.
                var names = string.IsNullOrEmpty(_searchProperty)
                    ? item.GetType().GetProperties().Select(p => p.Name)
                    : new[] { _searchProperty };
                // The text is that of the value GetValue returns, so numbers are searched as the
                // double's text: a decimal 1.50 reads as "1.5", which the search "1.50" does not
                // find.
                if (!names.Any(n => Convert.ToString(FilterRule.GetValue(item, n)).IndexOf(_searchFilter, StringComparison.CurrentCultureIgnoreCase) >= 0))
                {
                    return false;
                }
            }
            // All over an empty rule list is true, so it shows everything, like null.
            return _filterRules == null || _filterRules.All(r => r.Matches(item));
        }

        private static int CompareValues(object x, object y)
        {
            if (x is string && y is string)
            {
                // Two strings compare ignoring case in the current culture; anything else goes to
                // Comparer.Default, which puts null first.
                return string.Compare((string)x, (string)y, StringComparison.CurrentCultureIgnoreCase);
            }
            return Comparer.Default.Compare(x, y);
        }
    }

    /// <summary>
    /// A BindingList that sorts and filters like <see cref="FmBindingList{T}"/>.
    /// </summary>
    public class SortableBindingList<T> : FmBindingList<T>
    {
    }

    /// <summary>
    /// Contains, DoesNotContain, StartsWith and EndsWith test text; Equals, NotEquals, GreaterThan
    /// and LessThan use the order of the value against the rule's Value.
    /// </summary>
    public enum FilterOperator
    {
        Contains,
        DoesNotContain,
        Equals,
        NotEquals,
        StartsWith,
        EndsWith,
        GreaterThan,
        LessThan
    }

    /// <summary>
    /// One filter condition: property, operator, value as entered.
    /// </summary>
    public class FilterRule
    {
        public string PropertyName { get; set; }
        public FilterOperator Operator { get; set; }
        public string Value { get; set; }

        public bool Matches(object item)
        {
            var value = GetValue(item, PropertyName);
            int order;
            // A numeric value compares as a number only when the rule's Value parses as one too,
            // else it falls to the text compare, as dates do. GreaterThan "10" on "9" from a
            // property tagged FmFilterDataType compares 9 with 10, false; untagged, "9" orders
            // after "10" as text, true.
            if (value is double && TryNumber(Value, out var number))
            {
                order = ((double)value).CompareTo(number);
            }
            else if (value is DateTime && DateTime.TryParse(Value, out var date))
            {
                order = ((DateTime)value).CompareTo(date);
            }
            else
            {
                // Convert.ToString gives empty text for null, and a null Value counts as empty, so
                // Contains with an empty Value passes every item.
                var text = Convert.ToString(value);
                switch (Operator)
                {
                    case FilterOperator.Contains: return text.IndexOf(Value ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0;
                    case FilterOperator.DoesNotContain: return text.IndexOf(Value ?? "", StringComparison.CurrentCultureIgnoreCase) < 0;
                    case FilterOperator.StartsWith: return text.StartsWith(Value ?? "", StringComparison.CurrentCultureIgnoreCase);
                    case FilterOperator.EndsWith: return text.EndsWith(Value ?? "", StringComparison.CurrentCultureIgnoreCase);
                }
                order = string.Compare(text, Value ?? "", StringComparison.CurrentCultureIgnoreCase);
            }
            switch (Operator)
            {
                case FilterOperator.Equals: return order == 0;
                case FilterOperator.NotEquals: return order != 0;
                case FilterOperator.GreaterThan: return order > 0;
                case FilterOperator.LessThan: return order < 0;
                // Only numeric and date values reach this branch with a text operator: the value's
                // text is tested for containing Value, inverted by the XOR for DoesNotContain, and
                // StartsWith and EndsWith take the contains test too.
                default: return Convert.ToString(value).IndexOf(Value ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0 ^ Operator == FilterOperator.DoesNotContain;
            }
        }

        /// <summary>
        /// The item's property value; numbers (and text tagged with FmFilterDataType) as double.
        /// </summary>
        internal static object GetValue(object item, string name)
        {
            var property = item?.GetType().GetProperty(name ?? "");
            var value = property?.GetValue(item);
            var tagged = property?.GetCustomAttribute<FmFilterDataTypeAttribute>() != null;
            // Only the listed types and tagged properties are converted; a double already is one,
            // and other values stay as they are.
            if (value != null && (tagged || value is int || value is long || value is uint || value is ulong || value is float || value is decimal))
            {
                // The value is written in the current culture and read back through TryNumber;
                // text that is not a number, such as "n/a" in a tagged property, is returned
                // unchanged.
                return TryNumber(Convert.ToString(value, CultureInfo.CurrentCulture), out var number) ? (object)number : value;
            }
            return value;
        }

        private static bool TryNumber(string text, out double number)
        {
            // Text the current culture rejects is tried once more with invariant rules.
            return double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number)
                || double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
        }
    }

    /// <summary>
    /// The rules of the filter control, all of which an item must match.
    /// </summary>
    public class FilterRuleList : List<FilterRule>
    {
    }

    /// <summary>
    /// Marks a text property whose value filters and sorts as the given number type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FmFilterDataTypeAttribute : Attribute
    {
        public FmFilterDataTypeAttribute(Type dataType)
        {
            DataType = dataType;
        }

        public Type DataType { get; }
    }
}
