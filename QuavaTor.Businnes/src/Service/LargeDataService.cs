/*
 * Stores and loads customer logos and user pictures as LargeData through LogoManager, tagging each
 * write with the logged-in user's ID. A user's picture is linked by storing its data id in the
 * BildId user setting, which ErmittleUserBild reads back to find the data.
 */
using EvroLor.Utils;
using Evrolor.CommonDatabase;
using System;

namespace QuavaTor.Businnes.Service
{
    public class LargeDataService
    {
        public static LargeData ErmittleKundenLogo()
        {
            return LogoManager.ErmittleKundenLogo();
        }

        public static void KundenLogoSpeichern(LargeData kundenLogo)
        {
            LogoManager.KundenLogoSpeichern(kundenLogo, MitarbeiterService.GetLoggedUser().ID);
        }

        public static LargeData ErmittleLargeData(ulong largeDataId)
        {
            return LogoManager.ErmittleLargeData(largeDataId);
        }

        public static ulong LargeDataAendern(LargeData largeData)
        {
            return LogoManager.LargeDataAendern(largeData, MitarbeiterService.GetLoggedUser().ID);
        }

        public static ulong LargeDataHinzufuegen(LargeData largeData)
        {
            // Uses the same LogoManager.LargeDataAendern call as LargeDataAendern.
            return LogoManager.LargeDataAendern(largeData, MitarbeiterService.GetLoggedUser().ID);
        }

        public static ulong SaveUserBild(ulong userId, ulong bildId, byte[] userBildArray)
        {
            var up = new LargeData();
            // A null picture is stored as an empty byte array.
            if (userBildArray != null)
                up.data = userBildArray;
            else
                up.data = new byte[0];
            up.dataId = bildId;
            var v = LargeDataAendern(up);
            // The setting stores the id returned by the save, not bildId, so the id of a newly
            // created record reaches it.
            Facade.Instance.SetUserSettings(userId, Evrolor.Common.UserSettingsEnum.BildId.ToString(), v.ToString());
            return v;
        }

        public static LargeData ErmittleUserBild(ulong userId)
        {
            ulong ldId;
            // A missing or non-numeric setting returns null without calling LogoManager.
            if (UInt64.TryParse(MitarbeiterService.GetUserSettings(userId, Evrolor.Common.UserSettingsEnum.BildId), out ldId))
                return ErmittleLargeData(ldId);
            else
                return null;
        }
    }
}
