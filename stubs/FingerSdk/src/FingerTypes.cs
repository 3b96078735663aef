// Stand-in for the fingerprint terminal SDK: a terminal as the program knows it, a person on a terminal and a fingerprint template.
using System;
using System.Collections.Generic;
using EvroLor.Utils;
using Evrolor.Zeiterfassung.Data;

namespace EvroLor.Utils.SyncService
{
    /// <summary>What an operation of the manager is done for; the program sets it and reads it in the completion handler.</summary>
    public enum FingerContext
    {
        None,
        AddEdit_Users,
        AddEmployeeToDevice,
        AddEmployeesToDevice,
        AddOnlineFP,
        CopyFingerDataToAllDevice,
        CopyFingerDataToTargetDevice,
        Copying,
        DeleteUserFPData,
        FingerData,
        FullUpdate,
        GetUsersOfDevice,
        SaveFPtoDevice,
        SaveOfflineFP,
        UpdateDataBase,
        UpdateDeviceAndDeleteRecord
    }

    /// <summary>Keys of the parameter dictionary a completion event passes as its sender.</summary>
    public enum FingerParameter
    {
        FingerReader,
        Collection,
        FingerData,
        FingerPerson,
        Persons
    }

    /// <summary>A terminal: address, machine number and name as stored, and the state of its connection.</summary>
    public class FingerReader
    {
        public int ClientId { get; set; }
        public string IPAddress { get; set; }
        public string Port { get; set; }
        public uint MachineId { get; set; }
        public string Name { get; set; }
        public bool IsOnline { get; set; }
        public string Version { get; set; }

        /// <summary>Set when the last operation could not reach the terminal.</summary>
        public bool IsError { get; set; }

        /// <summary>The connection number while connected, 0 otherwise.</summary>
        public int DevIdx { get; internal set; }

        public FingerContext ContextId { get; set; }

        public string LblGoToWeb { get; set; }
        public string LblReaderRename { get; set; }
        public string LblReadrRemove { get; set; }
        public string LblAllDataDelete { get; set; }
        public string LblDeviceReboot { get; set; }
    }

    /// <summary>The template of one finger (position 0 to 9) of a user; empty when none is enrolled.</summary>
    public class FingerData
    {
        public FingerData(ulong userId, int position)
        {
            UserId = userId;
            Position = position;
        }

        public ulong UserId { get; }
        public int Position { get; }
        public byte[] Value { get; set; }
        public bool IsExists => Value != null && Value.Length > 0;

        /// <summary>Set when enrolling the finger at the terminal failed.</summary>
        public bool isOnlineGetFailure { get; set; }
    }

    /// <summary>A person on a terminal: the employee number as 8 bytes, password, card, mode and ten finger templates.</summary>
    public class FingerPerson
    {
        public const int FingerCount = 10;

        public FingerPerson(ulong employeeId)
        {
            EmployeeId = BitConverter.GetBytes((long)employeeId);
            FingerDatas = new List<FingerData>();
            for (int position = 0; position < FingerCount; position++)
                FingerDatas.Add(new FingerData(employeeId, position));
        }

        public byte[] EmployeeId { get; }
        public Mitarbeiter mitarbeiter { get; set; }
        public int? Password { get; private set; }
        public ulong? CardId { get; private set; }
        public FingerReaderMode Mode { get; private set; }
        public List<FingerData> FingerDatas { get; }
        public bool IsChanged { get; set; }
        public bool IsChecked { get; set; }

        public void SetPassword(int password)
        {
            Password = password;
        }

        public void SetPassword()
        {
            Password = null;
        }

        public void SetCardId(ulong cardId)
        {
            CardId = cardId;
        }

        public void SetCardId()
        {
            CardId = null;
        }

        public void SetMode(FingerReaderMode mode)
        {
            Mode = mode;
        }

        public void SetFingerData(FingerData data)
        {
            FingerDatas[data.Position] = data;
        }

        public void SetFingerData(byte[] value, int position)
        {
            FingerDatas[position].Value = value;
        }
    }
}
