// Stand-in for an Exchange server's mailbox database: mailboxes (folders, appointments, out-of-office settings) and the public folder tree.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data.Store
{
    internal class StoreExtendedProperty
    {
        public StoreExtendedProperty(ExtendedPropertyDefinition definition, object value)
        {
            Definition = definition;
            Value = value;
        }

        public ExtendedPropertyDefinition Definition { get; }
        public object Value { get; }
    }

    internal class StoreItem
    {
        public string Id;
        public string Subject = "";
        public string Body = "";
        public DateTime Start;
        public DateTime End;
        public bool IsAllDayEvent;
        public Sensitivity Sensitivity = Sensitivity.Normal;
        public LegacyFreeBusyStatus LegacyFreeBusyStatus = LegacyFreeBusyStatus.Busy;
        public bool IsReminderSet = true;
        public int ReminderMinutesBeforeStart = 15;
        public List<string> Categories = new List<string>();
        public List<StoreExtendedProperty> Extended = new List<StoreExtendedProperty>();
    }

    internal class StoreFolder
    {
        public const string CalendarClass = "IPF.Appointment";

        public string Id;
        public string DisplayName;
        public string FolderClass;
        public WellKnownFolderName? WellKnown;
        public List<StoreFolder> Children = new List<StoreFolder>();
        public List<StoreItem> Items = new List<StoreItem>();

        public IEnumerable<StoreFolder> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in Children)
                foreach (var folder in child.SelfAndDescendants())
                    yield return folder;
        }
    }

    internal class StoreOof
    {
        public OofState State = OofState.Disabled;
        public DateTime? Start;
        public DateTime? End;
        public string InternalReply = "";
        public string ExternalReply = "";
        public OofExternalAudience ExternalAudience = OofExternalAudience.All;
    }

    internal class StoreMailbox
    {
        public string Address;
        public string DisplayName;
        public string Department;
        public StoreFolder Root;
        public StoreOof Oof = new StoreOof();
    }

    internal class StoreData
    {
        /// <summary>Set when a read made something (a mailbox, a folder id), so that it is kept.</summary>
        public bool Changed;

        public readonly Dictionary<string, StoreMailbox> Mailboxes = new Dictionary<string, StoreMailbox>(StringComparer.OrdinalIgnoreCase);

        public StoreFolder PublicRoot = new StoreFolder
        {
            Id = NewId(),
            DisplayName = "Public Folders",
            FolderClass = "IPF.Note",
            WellKnown = WellKnownFolderName.PublicFoldersRoot
        };

        public static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>The mailbox of the address, made on first use with its root folder and calendar.</summary>
        public StoreMailbox Mailbox(string address)
        {
            address = (address ?? "").Trim();
            if (address.Length == 0)
                throw new ServiceResponseException("The mailbox address is empty.");
            // An address the store does not know gets a new, empty mailbox here. A real Exchange
            // server instead answers a request for a mailbox it does not have with an error
            // (ErrorNonExistentMailbox).
            if (!Mailboxes.TryGetValue(address, out StoreMailbox mailbox))
            {
                mailbox = new StoreMailbox { Address = address };
                Mailboxes[address] = mailbox;
                Changed = true;
            }
            if (mailbox.Root == null)
            {
                Changed = true;
                mailbox.Root = new StoreFolder { Id = NewId(), DisplayName = "Top of Information Store", FolderClass = "IPF.Note", WellKnown = WellKnownFolderName.MsgFolderRoot };
            }
            if (!mailbox.Root.Children.Any(f => f.WellKnown == WellKnownFolderName.Calendar))
            {
                Changed = true;
                mailbox.Root.Children.Add(new StoreFolder { Id = NewId(), DisplayName = "Calendar", FolderClass = StoreFolder.CalendarClass, WellKnown = WellKnownFolderName.Calendar });
            }
            return mailbox;
        }

        /// <summary>
        /// The folder an id names: a well-known folder of the id's mailbox (or of the current one),
        /// the public folder root, or any folder by its unique id.
        /// </summary>
        public StoreFolder ResolveFolder(FolderId id, string currentMailbox)
        {
            if (id == null)
                throw new ServiceLocalException("No folder id.");
            if (id.FolderName == WellKnownFolderName.PublicFoldersRoot)
                return PublicRoot;
            if (id.FolderName.HasValue)
            {
                var mailbox = Mailbox(string.IsNullOrWhiteSpace(id.Mailbox) ? currentMailbox : id.Mailbox);
                // Mailbox makes only the root and the Calendar folder. Any other well-known name,
                // such as Inbox, that the store file does not hold ends in
                // InvalidOperationException from First. A real mailbox has all of its default
                // folders.
                return mailbox.Root.SelfAndDescendants().First(f => f.WellKnown == id.FolderName);
            }
            var folder = AllFolders().FirstOrDefault(f => f.Id == id.UniqueId);
            if (folder == null)
                throw new ServiceResponseException("The specified folder could not be found in the store.");
            return folder;
        }

        public Tuple<StoreFolder, StoreItem> FindItem(string itemId)
        {
            foreach (var folder in AllFolders())
            {
                var item = folder.Items.FirstOrDefault(i => i.Id == itemId);
                if (item != null)
                    return Tuple.Create(folder, item);
            }
            return null;
        }

        private IEnumerable<StoreFolder> AllFolders()
        {
            foreach (var mailbox in Mailboxes.Values.Where(m => m.Root != null))
                foreach (var folder in mailbox.Root.SelfAndDescendants())
                    yield return folder;
            foreach (var folder in PublicRoot.SelfAndDescendants())
                yield return folder;
        }
    }
}
