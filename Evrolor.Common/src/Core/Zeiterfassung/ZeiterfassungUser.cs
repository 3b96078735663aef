using System;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;

namespace Evrolor.Common.Core.Zeiterfassung
{
    /// <summary>
    /// The time-tracking copy of an absence-management user, with the contact and employment
    /// data an employee is built from.
    /// </summary>
    public class ZeiterfassungUser : User
    {
        public Gender Gender { get; set; }

    }
}
