// Stand-in for the EWS Managed API: items and appointments, kept as property values that Save, Update, Bind and Delete exchange with the mailbox store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data.Store;

namespace Microsoft.Exchange.WebServices.Data
{
    public class MessageBody
    {
        public MessageBody()
        {
            Text = "";
        }

        public MessageBody(string text)
        {
            Text = text ?? "";
        }

        public string Text { get; set; }

        public static implicit operator MessageBody(string textBody)
        {
            return new MessageBody(textBody);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class StringList : IEnumerable<string>
    {
        private readonly List<string> items = new List<string>();
        private readonly Item owner;

        internal StringList(Item owner, IEnumerable<string> items)
        {
            this.owner = owner;
            if (items != null)
                this.items.AddRange(items);
        }

        public int Count => items.Count;

        public void Add(string s)
        {
            items.Add(s);
            owner?.MarkDirty();
        }

        public IEnumerator<string> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class Item
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        internal Item(ExchangeService service)
        {
            Service = service;
        }

        internal ExchangeService Service { get; }

        /// <summary>Null until the item is saved or when it was never loaded from the store.</summary>
        public ItemId Id { get; internal set; }

        public ExtendedPropertyCollection ExtendedProperties { get; internal set; } = new ExtendedPropertyCollection();

        /// <summary>True once a property was assigned after the item was created, saved or loaded.</summary>
        public bool IsDirty { get; private set; }

        internal void MarkDirty()
        {
            IsDirty = true;
        }

        internal void MarkClean()
        {
            IsDirty = false;
        }

        /// <summary>Stores the value in the property's MAPI type (e.g. "42" becomes 42L for a Long property).</summary>
        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            ExtendedProperties.Set(extendedPropertyDefinition, extendedPropertyDefinition.Convert(value));
            MarkDirty();
        }

        protected T Get<T>(string name)
        {
            if (Values.TryGetValue(name, out object value))
                return (T)value;
            throw new ServiceObjectPropertyException("You must load or assign this property before you can read its value: " + name + ".");
        }

        protected void Set(string name, object value)
        {
            Values[name] = value;
            MarkDirty();
        }

        internal bool TryGetValue(PropertyDefinitionBase definition, out object value)
        {
            if (definition is ExtendedPropertyDefinition ext)
                return ExtendedProperties.TryGetValue(ext, out value);
            return Values.TryGetValue(((PropertyDefinition)definition).Name, out value);
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service)
        {
        }

        public static Appointment Bind(ExchangeService service, ItemId id)
        {
            return Bind(service, id, null);
        }

        public static Appointment Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            return MailboxStore.Use(service, false, data =>
            {
                var found = data.FindItem(id?.UniqueId);
                if (found == null)
                    throw new ServiceResponseException("The specified object was not found in the store.");
                // The property set argument is ignored and null is passed on, so every standard
                // and extended property is loaded; the real API loads only the properties the set
                // names.
                return FromStore(service, found.Item2, null);
            });
        }

        public string Subject { get => Get<string>("Subject"); set => Set("Subject", value); }
        public DateTime Start { get => Get<DateTime>("Start"); set => Set("Start", value); }
        public DateTime End { get => Get<DateTime>("End"); set => Set("End", value); }
        public bool IsAllDayEvent { get => Get<bool>("IsAllDayEvent"); set => Set("IsAllDayEvent", value); }
        public Sensitivity Sensitivity { get => Get<Sensitivity>("Sensitivity"); set => Set("Sensitivity", value); }
        public LegacyFreeBusyStatus LegacyFreeBusyStatus { get => Get<LegacyFreeBusyStatus>("LegacyFreeBusyStatus"); set => Set("LegacyFreeBusyStatus", value); }
        public bool IsReminderSet { get => Get<bool>("IsReminderSet"); set => Set("IsReminderSet", value); }
        public int ReminderMinutesBeforeStart { get => Get<int>("ReminderMinutesBeforeStart"); set => Set("ReminderMinutesBeforeStart", value); }

        public MessageBody Body
        {
            get => new MessageBody(Get<string>("Body"));
            set => Set("Body", value?.Text ?? "");
        }

        /// <summary>An empty list on a new appointment; assigning copies the given list.</summary>
        public StringList Categories
        {
            get
            {
                if (!Values.TryGetValue("Categories", out object list))
                {
                    list = new StringList(this, null);
                    Values["Categories"] = list;
                }
                return (StringList)list;
            }
            set => Set("Categories", new StringList(this, value));
        }

        /// <summary>Adds the appointment to the folder; properties left unset take Exchange's defaults.</summary>
        public void Save(FolderId parentFolderId, SendInvitationsMode sendInvitationsMode)
        {
            // A second Save of the same appointment stores another copy under a new id here, and
            // sendInvitationsMode is ignored; the real API refuses Save on an item that already
            // has an id.
            var stored = MailboxStore.Use(Service, true, data =>
            {
                var folder = data.ResolveFolder(parentFolderId, Service.CurrentMailbox);
                var item = new StoreItem { Id = StoreData.NewId() };
                WriteTo(item);
                folder.Items.Add(item);
                return item;
            });
            Id = new ItemId(stored.Id);
            ReadFrom(stored, null);
        }

        /// <summary>Writes the appointment's values over the stored one.</summary>
        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode)
        {
            MailboxStore.Use(Service, true, data =>
            {
                var found = data.FindItem(Id?.UniqueId);
                if (found == null)
                    throw new ServiceResponseException("The specified object was not found in the store.");
                WriteTo(found.Item2);
                return true;
            });
            MarkClean();
        }

        public void Delete(DeleteMode deleteMode, SendCancellationsMode sendCancellationsMode)
        {
            // Both modes are ignored, so the item is always removed from its folder outright,
            // whereas the real API's MoveToDeletedItems moves it to Deleted Items.
            MailboxStore.Use(Service, true, data =>
            {
                var found = data.FindItem(Id?.UniqueId);
                if (found == null)
                    throw new ServiceResponseException("The specified object was not found in the store.");
                found.Item1.Items.Remove(found.Item2);
                return true;
            });
        }

        private void WriteTo(StoreItem item)
        {
            item.Subject = Values.TryGetValue("Subject", out object subject) ? (string)subject : item.Subject ?? "";
            item.Body = Values.TryGetValue("Body", out object body) ? (string)body : item.Body ?? "";
            DateTime now = DateTime.Now;
            item.Start = Values.TryGetValue("Start", out object start) ? (DateTime)start : item.Id == null ? now : item.Start;
            item.End = Values.TryGetValue("End", out object end) ? (DateTime)end : item.End == default ? item.Start.AddMinutes(30) : item.End;
            if (Values.TryGetValue("IsAllDayEvent", out object allDay)) item.IsAllDayEvent = (bool)allDay;
            if (Values.TryGetValue("Sensitivity", out object sensitivity)) item.Sensitivity = (Sensitivity)sensitivity;
            if (Values.TryGetValue("LegacyFreeBusyStatus", out object status)) item.LegacyFreeBusyStatus = (LegacyFreeBusyStatus)status;
            if (Values.TryGetValue("IsReminderSet", out object reminder)) item.IsReminderSet = (bool)reminder;
            if (Values.TryGetValue("ReminderMinutesBeforeStart", out object minutes)) item.ReminderMinutesBeforeStart = (int)minutes;
            if (Values.TryGetValue("Categories", out object categories)) item.Categories = ((StringList)categories).ToList();
            foreach (var property in ExtendedProperties)
            {
                item.Extended.RemoveAll(e => e.Definition == property.PropertyDefinition);
                item.Extended.Add(new StoreExtendedProperty(property.PropertyDefinition, property.Value));
            }
        }

        private void ReadFrom(StoreItem item, PropertySet only)
        {
            Values.Clear();
            Values["Subject"] = item.Subject;
            Values["Body"] = item.Body;
            Values["Start"] = item.Start;
            Values["End"] = item.End;
            Values["IsAllDayEvent"] = item.IsAllDayEvent;
            Values["Sensitivity"] = item.Sensitivity;
            Values["LegacyFreeBusyStatus"] = item.LegacyFreeBusyStatus;
            Values["IsReminderSet"] = item.IsReminderSet;
            Values["ReminderMinutesBeforeStart"] = item.ReminderMinutesBeforeStart;
            Values["Categories"] = new StringList(this, item.Categories);
            // Only the extended definitions in the set filter what is kept, and a set without any
            // keeps them all; the standard properties are always loaded, unlike the real API,
            // which loads only what the set names.
            var wanted = only?.Properties.OfType<ExtendedPropertyDefinition>().ToList();
            ExtendedProperties = new ExtendedPropertyCollection();
            foreach (var property in item.Extended)
            {
                if (wanted == null || wanted.Count == 0 || wanted.Any(w => w == property.Definition))
                    ExtendedProperties.Set(property.Definition, property.Value);
            }
            MarkClean();
        }

        internal static Appointment FromStore(ExchangeService service, StoreItem item, PropertySet only)
        {
            var appointment = new Appointment(service) { Id = new ItemId(item.Id) };
            appointment.ReadFrom(item, only);
            return appointment;
        }
    }
}
