/*
 * Plain container for an appointment's start, end and all-day flag, with no validation.
 */
using Microsoft.Graph;
using System;

namespace GalriNex
{
    public class AppointmentModel
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IsAllDayEvent { get; set; }
    }
}
