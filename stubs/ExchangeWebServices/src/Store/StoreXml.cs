// Stand-in for the Exchange server's database file: reads and writes the mailbox store as XML (mailboxes, folders, appointments, out-of-office, public folders).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data.Store
{
    /// <summary>
    /// The file: &lt;ExchangeStore&gt; with &lt;Mailbox Address DisplayName Department&gt; (an &lt;Oof&gt; and a &lt;Folder&gt; tree)
    /// and &lt;PublicFolders&gt; (a &lt;Folder&gt; tree). A folder has Id, DisplayName, FolderClass
    /// ("IPF.Appointment" for calendars), WellKnown, child folders and &lt;Appointment&gt; items. A
    /// folder written without Id gets one when the file is next saved, so public folders can be
    /// set up by writing &lt;PublicFolders&gt;&lt;Folder DisplayName="..." FolderClass="IPF.Appointment"/&gt;.
    /// </summary>
    internal static class StoreXml
    {
        public static StoreData Read(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            var data = new StoreData();
            // Folders or items written without an id get one now; the file is then saved again.
            data.Changed = root.Descendants().Any(e => (e.Name == "Folder" || e.Name == "Appointment") && e.Attribute("Id") == null);
            foreach (var mailboxElement in root.Elements("Mailbox"))
            {
                var mailbox = new StoreMailbox
                {
                    Address = (string)mailboxElement.Attribute("Address"),
                    DisplayName = (string)mailboxElement.Attribute("DisplayName"),
                    Department = (string)mailboxElement.Attribute("Department")
                };
                var rootFolder = mailboxElement.Element("Folder");
                if (rootFolder != null)
                    mailbox.Root = ReadFolder(rootFolder);
                var oof = mailboxElement.Element("Oof");
                if (oof != null)
                {
                    mailbox.Oof = new StoreOof
                    {
                        State = Enum((string)oof.Attribute("State"), OofState.Disabled),
                        Start = Date((string)oof.Attribute("Start")),
                        End = Date((string)oof.Attribute("End")),
                        ExternalAudience = Enum((string)oof.Attribute("ExternalAudience"), OofExternalAudience.All),
                        InternalReply = (string)oof.Element("InternalReply") ?? "",
                        ExternalReply = (string)oof.Element("ExternalReply") ?? ""
                    };
                }
                data.Mailboxes[mailbox.Address] = mailbox;
            }
            var publicFolders = root.Element("PublicFolders");
            if (publicFolders?.Attribute("Id") == null)
                data.Changed = true;
            if (publicFolders != null)
            {
                data.PublicRoot.Id = (string)publicFolders.Attribute("Id") ?? data.PublicRoot.Id;
                data.PublicRoot.Children = publicFolders.Elements("Folder").Select(ReadFolder).ToList();
            }
            return data;
        }

        public static void Write(StoreData data, Stream stream)
        {
            var root = new XElement("ExchangeStore");
            foreach (var mailbox in data.Mailboxes.Values)
            {
                var element = new XElement("Mailbox", new XAttribute("Address", mailbox.Address),
                    mailbox.DisplayName != null ? new XAttribute("DisplayName", mailbox.DisplayName) : null,
                    mailbox.Department != null ? new XAttribute("Department", mailbox.Department) : null);
                var oof = mailbox.Oof;
                element.Add(new XElement("Oof",
                    new XAttribute("State", oof.State),
                    oof.Start.HasValue ? new XAttribute("Start", oof.Start.Value.ToString("o")) : null,
                    oof.End.HasValue ? new XAttribute("End", oof.End.Value.ToString("o")) : null,
                    new XAttribute("ExternalAudience", oof.ExternalAudience),
                    new XElement("InternalReply", oof.InternalReply),
                    new XElement("ExternalReply", oof.ExternalReply)));
                if (mailbox.Root != null)
                    element.Add(WriteFolder(mailbox.Root));
                root.Add(element);
            }
            root.Add(new XElement("PublicFolders", new XAttribute("Id", data.PublicRoot.Id), data.PublicRoot.Children.Select(WriteFolder)));
            new XDocument(root).Save(stream);
        }

        private static StoreFolder ReadFolder(XElement element)
        {
            var folder = new StoreFolder
            {
                Id = (string)element.Attribute("Id") ?? StoreData.NewId(),
                DisplayName = (string)element.Attribute("DisplayName") ?? "",
                FolderClass = (string)element.Attribute("FolderClass") ?? StoreFolder.CalendarClass
            };
            string wellKnown = (string)element.Attribute("WellKnown");
            if (wellKnown != null)
                folder.WellKnown = Enum(wellKnown, WellKnownFolderName.Calendar);
            folder.Children = element.Elements("Folder").Select(ReadFolder).ToList();
            folder.Items = element.Elements("Appointment").Select(ReadItem).ToList();
            return folder;
        }

        private static XElement WriteFolder(StoreFolder folder)
        {
            return new XElement("Folder",
                new XAttribute("Id", folder.Id),
                new XAttribute("DisplayName", folder.DisplayName ?? ""),
                new XAttribute("FolderClass", folder.FolderClass ?? ""),
                folder.WellKnown.HasValue ? new XAttribute("WellKnown", folder.WellKnown.Value) : null,
                folder.Children.Select(WriteFolder),
                folder.Items.Select(WriteItem));
        }

        private static StoreItem ReadItem(XElement element)
        {
            var item = new StoreItem
            {
                Id = (string)element.Attribute("Id") ?? StoreData.NewId(),
                Subject = (string)element.Element("Subject") ?? "",
                Body = (string)element.Element("Body") ?? "",
                Start = Date((string)element.Attribute("Start")) ?? default(DateTime),
                End = Date((string)element.Attribute("End")) ?? default(DateTime),
                IsAllDayEvent = (bool?)element.Attribute("IsAllDayEvent") ?? false,
                Sensitivity = Enum((string)element.Attribute("Sensitivity"), Sensitivity.Normal),
                LegacyFreeBusyStatus = Enum((string)element.Attribute("LegacyFreeBusyStatus"), LegacyFreeBusyStatus.Busy),
                IsReminderSet = (bool?)element.Attribute("IsReminderSet") ?? true,
                ReminderMinutesBeforeStart = (int?)element.Attribute("ReminderMinutesBeforeStart") ?? 15,
                Categories = element.Elements("Category").Select(c => c.Value).ToList()
            };
            foreach (var property in element.Elements("ExtendedProperty"))
            {
                var definition = new ExtendedPropertyDefinition(
                    Enum((string)property.Attribute("Set"), DefaultExtendedPropertySet.PublicStrings),
                    (string)property.Attribute("Name"),
                    Enum((string)property.Attribute("Type"), MapiPropertyType.Long));
                item.Extended.Add(new StoreExtendedProperty(definition, definition.Convert((string)property.Attribute("Value"))));
            }
            return item;
        }

        private static XElement WriteItem(StoreItem item)
        {
            return new XElement("Appointment",
                new XAttribute("Id", item.Id),
                new XAttribute("Start", item.Start.ToString("o")),
                new XAttribute("End", item.End.ToString("o")),
                new XAttribute("IsAllDayEvent", item.IsAllDayEvent),
                new XAttribute("Sensitivity", item.Sensitivity),
                new XAttribute("LegacyFreeBusyStatus", item.LegacyFreeBusyStatus),
                new XAttribute("IsReminderSet", item.IsReminderSet),
                new XAttribute("ReminderMinutesBeforeStart", item.ReminderMinutesBeforeStart),
                new XElement("Subject", item.Subject),
                new XElement("Body", item.Body),
                item.Categories.Select(c => new XElement("Category", c)),
                item.Extended.Select(e => new XElement("ExtendedProperty",
                    new XAttribute("Set", e.Definition.PropertySet),
                    new XAttribute("Name", e.Definition.Name),
                    new XAttribute("Type", e.Definition.MapiType),
                    new XAttribute("Value", Convert.ToString(e.Value, CultureInfo.InvariantCulture)))));
        }

        private static DateTime? Date(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        private static T Enum<T>(string value, T fallback) where T : struct
        {
            return value != null && System.Enum.TryParse(value, out T result) ? result : fallback;
        }
    }
}
