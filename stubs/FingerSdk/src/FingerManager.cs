// Stand-in for the fingerprint terminal SDK's manager: connects to the terminals (held in memory, see FingerTerminal) and runs each operation, reporting its end through the matching event.
using System;
using System.Collections.Generic;
using System.Linq;
using EvroLor.Utils;
using EvroLor.Utils.API.FP9200;

namespace EvroLor.Utils.SyncService
{
    /// <summary>
    /// Each operation connects to the reader's terminal by its IP address, does its work and then
    /// raises its completion event: with the reader as sender, or with a parameter dictionary
    /// (FingerParameter keys) for the user and template operations. A terminal that does not
    /// answer leaves IsError set on the reader.
    /// </summary>
    public class FingerManager
    {
        private readonly Dictionary<string, int> connections = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int nextConnection = 1;

        public List<DataOffBuchung> buchungList { get; } = new List<DataOffBuchung>();

        public event EventHandler GetCheckinoutCompleted;
        public event EventHandler DeleteAllRecordsCompleted;
        public event EventHandler IsDeviceOnlineIsOver;
        public event EventHandler RebbotCompleted;
        public event EventHandler DeviceConnectIsOver;
        public event EventHandler SearchFingerReadersCompleted;
        public event EventHandler PersonListCompleted;
        public event EventHandler DeleteUsersCompleted;
        public event EventHandler AddeUsersCompleted;
        public event EventHandler GetOnlineFPIsOver;
        public event EventHandler SaveFPtoDeviceIsOver;

        /// <summary>The employee number of a person: the first eight bytes, little-endian.</summary>
        public static ulong byte_to_int(byte[] bytes)
        {
            ulong value = 0;
            for (int i = Math.Min(bytes.Length, 8) - 1; i >= 0; i--)
                value = (value << 8) | bytes[i];
            return value;
        }

        /// <summary>Drops every connection; the next operation connects anew.</summary>
        public void Reconect()
        {
            connections.Clear();
        }

        /// <summary>Adds the terminal's attendance records to buchungList.</summary>
        public void GetCheckinout(FingerReader finger)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                {
                    buchungList.AddRange(terminal.Records.Select(r => new DataOffBuchung
                    {
                        MachineId = r.MachineId,
                        UserId = r.UserId,
                        buchungTyp = r.buchungTyp,
                        TimeStamp = r.TimeStamp,
                        Comment = r.Comment
                    }));
                }
            }
            GetCheckinoutCompleted?.Invoke(finger, EventArgs.Empty);
        }

        public void DeleteAllRecords(FingerReader finger)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                    terminal.Records.Clear();
            }
            DeleteAllRecordsCompleted?.Invoke(finger, EventArgs.Empty);
        }

        public void IsDeviceOnline(FingerReader finger)
        {
            Connect(finger);
            IsDeviceOnlineIsOver?.Invoke(finger, EventArgs.Empty);
        }

        /// <summary>Restarts the terminal, which ends its connection.</summary>
        public void FingerReboot(FingerReader finger)
        {
            if (Connect(finger) != null)
                connections.Remove(finger.IPAddress);
            RebbotCompleted?.Invoke(finger, EventArgs.Empty);
        }

        /// <summary>Connects and takes the terminal's machine number and version into the reader.</summary>
        public void TestConnectToDevice(FingerReader finger)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                finger.MachineId = terminal.MachineId;
                finger.Version = terminal.Version;
            }
            DeviceConnectIsOver?.Invoke(finger, EventArgs.Empty);
        }

        /// <summary>Lists the terminals that answer on the network, as readers not yet stored (ClientId 0).</summary>
        public void SearchFingerReaders()
        {
            var found = FingerTerminal.All().Where(t => t.IsOnline).Select(t => new FingerReader
            {
                IPAddress = t.IPAddress,
                MachineId = t.MachineId,
                Name = t.Name,
                Version = t.Version,
                IsOnline = true
            }).ToList();
            SearchFingerReadersCompleted?.Invoke(found, EventArgs.Empty);
        }

        /// <summary>Reads the persons stored on the terminal with their templates.</summary>
        public void GetUsersOfDevice(FingerReader finger)
        {
            var persons = new List<FingerPerson>();
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                {
                    foreach (var user in terminal.Users.Values)
                    {
                        var person = new FingerPerson(user.Id);
                        if (user.Password.HasValue) person.SetPassword(user.Password.Value);
                        if (user.CardId.HasValue) person.SetCardId(user.CardId.Value);
                        person.SetMode(user.Mode);
                        foreach (var template in user.Templates)
                            person.SetFingerData((byte[])template.Value.Clone(), template.Key);
                        persons.Add(person);
                    }
                }
            }
            PersonListCompleted?.Invoke(Parameters(finger, FingerParameter.Collection, persons), EventArgs.Empty);
        }

        public void DeleteUser(FingerReader finger, List<ulong> userIds)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                {
                    foreach (var id in userIds)
                        terminal.Users.Remove(id);
                }
            }
            DeleteUsersCompleted?.Invoke(Parameters(finger, FingerParameter.Collection, userIds), EventArgs.Empty);
        }

        /// <summary>Stores the persons' password, card and mode on the terminal, adding those it lacks.</summary>
        public void AddOrEditUsers(FingerReader finger, List<FingerPerson> persons)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                {
                    foreach (var person in persons)
                    {
                        var user = UserOf(terminal, person);
                        user.Password = person.Password;
                        user.CardId = person.CardId;
                        user.Mode = person.Mode;
                    }
                }
            }
            AddeUsersCompleted?.Invoke(Parameters(finger, FingerParameter.Persons, persons), EventArgs.Empty);
        }

        /// <summary>
        /// Takes the finger as enrolled at the terminal: the template the terminal holds for that
        /// person and position; isOnlineGetFailure when it holds none.
        /// </summary>
        public void GetOnlineFP(FingerReader finger, FingerData data, FingerPerson person)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                {
                    byte[] template = null;
                    if (terminal.Users.TryGetValue(FingerManager.byte_to_int(person.EmployeeId), out TerminalUser user))
                        user.Templates.TryGetValue(data.Position, out template);
                    data.Value = template == null ? null : (byte[])template.Clone();
                    data.isOnlineGetFailure = template == null;
                }
            }
            else
            {
                data.isOnlineGetFailure = true;
            }
            GetOnlineFPIsOver?.Invoke(Parameters(finger, FingerParameter.FingerData, data, FingerParameter.FingerPerson, person), EventArgs.Empty);
        }

        /// <summary>Writes the template to the terminal; an empty one removes that finger.</summary>
        public void SaveFPToDevice(FingerReader finger, FingerData data, FingerPerson person)
        {
            var terminal = Connect(finger);
            if (terminal != null)
            {
                lock (terminal.Sync)
                {
                    var user = UserOf(terminal, person);
                    if (data.IsExists)
                        user.Templates[data.Position] = (byte[])data.Value.Clone();
                    else
                        user.Templates.Remove(data.Position);
                }
            }
            SaveFPtoDeviceIsOver?.Invoke(Parameters(finger, FingerParameter.FingerData, data, FingerParameter.FingerPerson, person), EventArgs.Empty);
        }

        /// <summary>The terminal at the reader's address when it answers (IsError cleared), else null (IsError set).</summary>
        private FingerTerminal Connect(FingerReader finger)
        {
            var terminal = FingerTerminal.Find(finger.IPAddress);
            if (terminal == null || !terminal.IsOnline)
            {
                connections.Remove(finger.IPAddress ?? "");
                finger.IsError = true;
                finger.DevIdx = 0;
                return null;
            }
            if (!connections.TryGetValue(finger.IPAddress, out int connection))
            {
                connection = nextConnection++;
                connections[finger.IPAddress] = connection;
            }
            finger.DevIdx = connection;
            finger.IsError = false;
            return terminal;
        }

        private static TerminalUser UserOf(FingerTerminal terminal, FingerPerson person)
        {
            ulong id = byte_to_int(person.EmployeeId);
            if (!terminal.Users.TryGetValue(id, out TerminalUser user))
            {
                user = new TerminalUser { Id = id };
                terminal.Users[id] = user;
            }
            return user;
        }

        private static Dictionary<FingerParameter, object> Parameters(FingerReader finger, params object[] pairs)
        {
            var parameters = new Dictionary<FingerParameter, object> { { FingerParameter.FingerReader, finger } };
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                parameters[(FingerParameter)pairs[i]] = pairs[i + 1];
            return parameters;
        }
    }
}
