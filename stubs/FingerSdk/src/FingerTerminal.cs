// Stand-in for the FP9200 fingerprint terminals on the network: each terminal, reached by its IP address, is held in memory with its users, fingerprint templates and attendance records.
using System;
using System.Collections.Generic;
using System.Linq;
using EvroLor.Utils;

namespace EvroLor.Utils.API.FP9200
{
    public class FingerTerminal
    {
        private static readonly Dictionary<string, FingerTerminal> Terminals = new Dictionary<string, FingerTerminal>(StringComparer.OrdinalIgnoreCase);

        internal readonly object Sync = new object();
        internal readonly List<DataOffBuchung> Records = new List<DataOffBuchung>();
        internal readonly Dictionary<ulong, TerminalUser> Users = new Dictionary<ulong, TerminalUser>();

        private FingerTerminal(string ipAddress)
        {
            IPAddress = ipAddress;
        }

        /// <summary>The terminal at the address; it is switched on and answers from the first call.</summary>
        public static FingerTerminal At(string ipAddress)
        {
            lock (Terminals)
            {
                if (!Terminals.TryGetValue(ipAddress, out FingerTerminal terminal))
                {
                    terminal = new FingerTerminal(ipAddress);
                    Terminals[ipAddress] = terminal;
                }
                return terminal;
            }
        }

        internal static FingerTerminal Find(string ipAddress)
        {
            lock (Terminals)
            {
                Terminals.TryGetValue(ipAddress ?? "", out FingerTerminal terminal);
                return terminal;
            }
        }

        internal static List<FingerTerminal> All()
        {
            lock (Terminals)
            {
                return Terminals.Values.ToList();
            }
        }

        public string IPAddress { get; }

        /// <summary>The machine number the terminal reports with each record.</summary>
        public uint MachineId { get; set; } = 1;

        public string Name { get; set; } = "FP9200";
        public string Version { get; set; } = "Ver 6.60";

        /// <summary>A terminal that is switched off or unplugged does not answer.</summary>
        public bool IsOnline { get; set; } = true;

        /// <summary>A user books at the terminal: the record is kept until the records are deleted.</summary>
        public void Punch(ulong userId, BuchungTyp buchungTyp, DateTimeOffset timeStamp)
        {
            lock (Sync)
            {
                Records.Add(new DataOffBuchung
                {
                    MachineId = (int)MachineId,
                    UserId = userId,
                    buchungTyp = buchungTyp,
                    TimeStamp = timeStamp,
                    Comment = ""
                });
            }
        }
    }

    internal class TerminalUser
    {
        public ulong Id;
        public int? Password;
        public ulong? CardId;
        public FingerReaderMode Mode;
        public readonly Dictionary<int, byte[]> Templates = new Dictionary<int, byte[]>();
    }
}
