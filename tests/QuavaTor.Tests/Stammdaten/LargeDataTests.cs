/*
 * Tests the LogoManager calls that store binary data: a customer logo that is kept under one id
 * and overwritten by the next save, and a user picture that is saved and then changed by its id.
 */
using Evrolor.CommonDatabase;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests.Stammdaten
{
    [Collection("Database")]
    public class LargeDataTests
    {
        [Fact]
        public void NewCustomerLogoReplacesTheStoredOne()
        {
            LogoManager.KundenLogoSpeichern(new LargeData { data = new byte[] { 1, 2, 3 } }, 0);
            ulong ersteId = LogoManager.ErmittleKundenLogo().dataId;
            LogoManager.KundenLogoSpeichern(new LargeData { data = new byte[] { 4, 5 } }, 0);

            LargeData logo = LogoManager.ErmittleKundenLogo();
            // The second logo must reuse the first id and replace its bytes, and the record is
            // expected to carry the MANDANT context type.
            Assert.Equal(ersteId, logo.dataId);
            Assert.Equal(new byte[] { 4, 5 }, logo.data);
            Assert.Equal(BericteContextTyp.MANDANT, logo.ContextTyp);
        }

        [Fact]
        public void UserPictureIsStoredAndChangedUnderItsId()
        {
            // As LargeDataService.SaveUserBild: only the data and the known id are set.
            ulong bildId = LogoManager.LargeDataAendern(new LargeData { data = new byte[] { 9 } }, 0);
            // Passing the known id makes LargeDataAendern change that record, so it must return
            // the same id.
            Assert.Equal(bildId, LogoManager.LargeDataAendern(new LargeData { dataId = bildId, data = new byte[] { 8, 7 } }, 0));

            Assert.Equal(new byte[] { 8, 7 }, LogoManager.ErmittleLargeData(bildId).data);
            // An id 1000 above the stored one is expected to find nothing.
            Assert.Null(LogoManager.ErmittleLargeData(bildId + 1000));
        }
    }
}
