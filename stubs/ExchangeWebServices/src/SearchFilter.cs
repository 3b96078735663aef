// Stand-in for the EWS Managed API: search filters over item properties, evaluated by the mailbox store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class SearchFilter
    {
        internal abstract bool Matches(Item item);

        public class SearchFilterCollection : SearchFilter
        {
            private readonly List<SearchFilter> filters = new List<SearchFilter>();

            /// <summary>The only operator is And: an item matches when every filter matches.</summary>
            public SearchFilterCollection(LogicalOperator logicalOperator)
            {
            }

            public void Add(SearchFilter searchFilter)
            {
                filters.Add(searchFilter);
            }

            internal override bool Matches(Item item)
            {
                // Every filter is evaluated here in memory and always combined as And, because the
                // logicalOperator argument is dropped. In the EWS Managed API, LogicalOperator.Or
                // makes the collection match when any one of its filters matches.
                return filters.All(f => f.Matches(item));
            }
        }

        public abstract class RelationalFilter : SearchFilter
        {
            protected RelationalFilter(PropertyDefinitionBase propertyDefinition, object value)
            {
                PropertyDefinition = propertyDefinition;
                Value = value;
            }

            public PropertyDefinitionBase PropertyDefinition { get; }
            public object Value { get; }

            /// <summary>Compares the item's value with the filter's, both in the property's type; an item without the property never matches.</summary>
            internal override bool Matches(Item item)
            {
                if (!item.TryGetValue(PropertyDefinition, out object actual) || actual == null)
                    return false;
                object wanted = PropertyDefinition is ExtendedPropertyDefinition ext
                    ? ext.Convert(Value)
                    : Convert.ChangeType(Value, actual.GetType());
                return Accept(((IComparable)actual).CompareTo(wanted));
            }

            internal abstract bool Accept(int comparison);
        }

        public class IsEqualTo : RelationalFilter
        {
            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value)
            {
            }

            internal override bool Accept(int comparison)
            {
                return comparison == 0;
            }
        }

        public class IsGreaterThanOrEqualTo : RelationalFilter
        {
            public IsGreaterThanOrEqualTo(PropertyDefinitionBase propertyDefinition, object value) : base(propertyDefinition, value)
            {
            }

            internal override bool Accept(int comparison)
            {
                return comparison >= 0;
            }
        }
    }
}
