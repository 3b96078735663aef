// Stand-in for the EWS Managed API: resolving a name against the directory, which is the store's mailboxes (address, display name, department).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data.Store;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ResolveNameSearchLocation
    {
        DirectoryOnly
    }

    public class EmailAddress
    {
        public string Name { get; internal set; }
        public string Address { get; internal set; }
    }

    /// <summary>The directory details of a resolved mailbox.</summary>
    public class Contact
    {
        public string Department { get; internal set; }
    }

    public class NameResolution
    {
        public EmailAddress Mailbox { get; internal set; }

        /// <summary>Null unless the contact details were asked for.</summary>
        public Contact Contact { get; internal set; }
    }

    public class NameResolutionCollection : IEnumerable<NameResolution>
    {
        private readonly List<NameResolution> items;

        internal NameResolutionCollection(List<NameResolution> items)
        {
            this.items = items;
        }

        public IEnumerator<NameResolution> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class ExchangeService
    {
        /// <summary>
        /// The mailboxes whose address, display name or a word of it starts with the name (ignoring
        /// case), ordered by display name; none found gives an empty collection, an empty name an error.
        /// </summary>
        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
        {
            if (string.IsNullOrEmpty(nameToResolve))
                throw new ArgumentException("The name to resolve can't be empty.", nameof(nameToResolve));
            string name = nameToResolve.Trim();
            return MailboxStore.Use(this, false, data => new NameResolutionCollection(data.Mailboxes.Values
                .Where(m => Matches(m, name))
                .Select(m => new NameResolution
                {
                    Mailbox = new EmailAddress { Name = m.DisplayName ?? m.Address, Address = m.Address },
                    Contact = returnContactDetails ? new Contact { Department = m.Department ?? "" } : null
                })
                .OrderBy(r => r.Mailbox.Name, StringComparer.CurrentCultureIgnoreCase)
                .ToList()));
        }

        private static bool Matches(StoreMailbox mailbox, string name)
        {
            var words = new[] { mailbox.Address, mailbox.DisplayName ?? "" }
                .Concat((mailbox.DisplayName ?? "").Split(new[] { ' ', ',', '.', '-' }, StringSplitOptions.RemoveEmptyEntries));
            return words.Any(w => w.StartsWith(name, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
