/*
 * Checks that a partial vacation deduction for a weekday is written onto that weekday's
 * working-time definition. After a Monday definition exists, a 50 percent Monday deduction makes
 * its single definition carry AbzugProzent 50. Tuesday has no definition, so it stays empty.
 */
using System;
using System.Linq;
using Evrolor.Common;
using EvroLor.CommonDatabase;
using EvroLor.Utils;
using QuavaTor.Tests.UserManagement;
using Xunit;

namespace QuavaTor.Tests.Arbeitszeiten
{
    [Collection("Database")]
    public class UrlaubsTeilabzugTests
    {
        [Fact]
        public void PartialVacationDeductionIsStoredOnTheWorkingTimeOfItsWeekday()
        {
            ulong userId = Employees.Create("Teilzeit");
            ArbeitszeitDefinition montag = new ArbeitszeitDefinition
            {
                userID = userId,
                WeekDay = WorkWeekDay.Monday,
                WorkTime = 4,
                ValidFrom = new DateTime(2024, 1, 1),
                Prozentual = 50
            };
            // The Monday definition must exist before the deduction is created, because the
            // deduction is read back from it.
            WorkDaysDB.PartWorkDaysErstellen(montag);

            WorkDaysDB.UrlaubsTeilabzugErstellen(userId, new UrlaubsTeilAbzug { WeekDay = WorkWeekDay.Monday, AbzugProzent = 50, IsWorkingDay = true });

            Assert.Equal(50, WorkDaysDB.ErmittleArbeitszeitDefinitionen(userId, WorkWeekDay.Monday).Single().AbzugProzent);
            Assert.Empty(WorkDaysDB.ErmittleArbeitszeitDefinitionen(userId, WorkWeekDay.Tuesday));
        }
    }
}
