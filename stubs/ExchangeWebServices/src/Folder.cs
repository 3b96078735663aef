// Stand-in for the EWS Managed API: folders of the mailbox store and the calendar folder search.
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data.Store;

namespace Microsoft.Exchange.WebServices.Data
{
    public class Folder
    {
        internal Folder(ExchangeService service)
        {
            Service = service;
        }

        internal ExchangeService Service { get; }

        public FolderId Id { get; internal set; }
        public string DisplayName { get; internal set; }

        /// <summary>"IPF.Appointment" for calendars.</summary>
        public string FolderClass { get; internal set; }

        internal static Folder FromStore(ExchangeService service, StoreFolder folder)
        {
            Folder result = folder.FolderClass == StoreFolder.CalendarClass ? new CalendarFolder(service) : new Folder(service);
            result.Id = new FolderId(folder.Id);
            result.DisplayName = folder.DisplayName;
            result.FolderClass = folder.FolderClass;
            return result;
        }
    }

    public class CalendarFolder : Folder
    {
        internal CalendarFolder(ExchangeService service) : base(service)
        {
        }

        public static CalendarFolder Bind(ExchangeService service, FolderId id)
        {
            return Bind(service, id, null);
        }

        /// <summary>Binds a calendar folder by id, or a mailbox's calendar (the service's own when the id names no mailbox).</summary>
        public static CalendarFolder Bind(ExchangeService service, FolderId id, PropertySet propertySet)
        {
            // The property set is ignored here; the real API loads only the properties it names.
            return MailboxStore.Use(service, false, data =>
            {
                var folder = data.ResolveFolder(id, service.CurrentMailbox);
                if (folder.FolderClass != StoreFolder.CalendarClass)
                    throw new ServiceLocalException("The folder is not a calendar folder.");
                return (CalendarFolder)FromStore(service, folder);
            });
        }

        /// <summary>The folder's appointments that match the filter, at most the view's page size.</summary>
        public FindItemsResults<Item> FindItems(SearchFilter searchFilter, ItemView view)
        {
            var found = MailboxStore.Use(Service, false, data =>
            {
                var folder = data.ResolveFolder(Id, Service.CurrentMailbox);
                var result = new List<Item>();
                foreach (var stored in folder.Items)
                {
                    if (result.Count >= view.PageSize)
                        break;
                    var full = Appointment.FromStore(Service, stored, null);
                    if (searchFilter == null || searchFilter.Matches(full))
                        result.Add(Appointment.FromStore(Service, stored, view.PropertySet));
                }
                return result;
            });
            return new FindItemsResults<Item>(found);
        }
    }
}
