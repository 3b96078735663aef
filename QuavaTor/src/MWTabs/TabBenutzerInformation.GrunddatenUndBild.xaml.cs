/*
 * Event handlers and save steps for the basic-data, working-time, card and picture parts of the
 * employee editor. Most handlers only raise change flags, either on this control (isChanged…,
 * isChangeISOCard, isChangedUserBild, isOffLineDataChanged) or on mitarbeiterWindow
 * (NeedUpdateShadowTable, schattentabellenPflegen, NeedNewEntryCalculation, DataChangedZE). Later
 * save code reads these flags to decide what to persist. SaveISOCardID and SaveUserBild are the
 * save steps; each does nothing unless its flag was set by a handler here, and each clears the
 * flag once it is done. Card IDs come from the text box or from a tag on mainWindow.nfcReader, and
 * the picture travels as bytes in UserBildArray between SetUserBild and SaveUserBild.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.WPF.Controls;
using Evrolor.Suite.Core.Services;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Services;
using QuavaTor.Services.Converters;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using NdefLibrary.Ndef;
using NFCSharp;

#endregion

namespace QuavaTor.MWTabs
{
    /// <summary>
    ///     Interaction logic for TabBenutzerInformation.xaml
    /// </summary>
    public partial class TabBenutzerInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Sunday's part-time control changed. The new minutes are shown as formatted text, and the
        /// day is marked as a working day exactly when the time is non-zero. The day is then
        /// registered through AddDaysOfWeek, and a historic marker is set when the part-time list
        /// holds historic settings. The sender must be a ListTeilZeit, because its changeDatum is
        /// read; any other sender throws InvalidCastException, which is caught and logged.
        /// </summary>
        private void controlTeilZeitSO_ValueChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                var convert = new FormatingTime();
                this.txtArbeitszeit_Sonntag.Text =
                    (string)convert.Convert(this.controlTeilZeitSO.CurrentWorkingTime, null,
                        null, null);

                // A time of 0 switches Sunday off; any other value, for example 240, switches it
                // on.
                if (this.controlTeilZeitSO.CurrentWorkingTime == 0)
                    this.janain_Sonntag.Value = false;
                else
                    this.janain_Sonntag.Value = true;

                this.AddDaysOfWeek(DayOfWeek.Sunday, this.janain_Sonntag.Value);

                if (IsHistorischeSetting(this.controlTeilZeitSO.ListPartTime))
                    this.janain_Sonntag.IsHistorische = true;
                else
                    this.janain_Sonntag.IsHistorische = false;

                // Passes the change date of the control that raised the event, so start dates
                // follow the edited entry.
                this.SetStartDatesForChange(((ListTeilZeit)sender).changeDatum);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Shared handler for the daily working-time text boxes. It marks the work days as changed
        /// and asks the parent window to rebuild its shadow table.
        /// </summary>
        private void txtArbeitszeit_All_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                this.isChangedWorkDays = true;
                // The weekly sum is only recalculated once the control is loaded, so text changes
                // made while the control is still being built do not compute against incomplete
                // data.
                if (this.IsLoaded)
                    this.textBlockWochSumme.Text = this.BerechnenWochSumme().ToString();
                // The parent window can still be null at this point, so the shadow-table flag is
                // set only when it exists.
                if (this.mitarbeiterWindow != null)
                    this.mitarbeiterWindow.NeedUpdateShadowTable = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #region Urlaubsteilabzug

        /// <summary>
        /// Pushes the window-wide partial-vacation-deduction flag into every ArbeitszeitDefinition
        /// of all seven weekday lists. It also shows or hides each weekday's deduction text box to
        /// match. mitarbeiterWindow must be set, because it is dereferenced without a check.
        /// </summary>
        private void SetIsAbzugVisibility()
        {
            this.SetEinAbzugVisibility(this.controlTeilZeitMO.ListPartTime);
            this.SetEinAbzugVisibility(this.controlTeilZeitDI.ListPartTime);
            this.SetEinAbzugVisibility(this.controlTeilZeitMI.ListPartTime);
            this.SetEinAbzugVisibility(this.controlTeilZeitDO.ListPartTime);
            this.SetEinAbzugVisibility(this.controlTeilZeitFR.ListPartTime);
            this.SetEinAbzugVisibility(this.controlTeilZeitSA.ListPartTime);
            this.SetEinAbzugVisibility(this.controlTeilZeitSO.ListPartTime);

            // One converter serves all seven controls, turning true into a visible and false into
            // a hidden deduction field.
            var convert = new BoolToVisibilityConverter();
            this.controlTeilZeitMO.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
            this.controlTeilZeitDI.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
            this.controlTeilZeitMI.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
            this.controlTeilZeitDO.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
            this.controlTeilZeitFR.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
            this.controlTeilZeitSA.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
            this.controlTeilZeitSO.txtAbzug.Visibility = (Visibility)convert.Convert(this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv,
                null, null, null);
        }

        /// <summary>
        /// Copies the current deduction flag onto each entry of one weekday's list; an empty list
        /// is left untouched.
        /// </summary>
        private void SetEinAbzugVisibility(ObservableCollection<ArbeitszeitDefinition> ListPartTime)
        {
            foreach (var part in ListPartTime)
                part.IsAbzugVisibility = this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv;
        }

        /// <summary>
        /// Handles the partial-vacation-deduction checkbox. The window flag only follows the
        /// checkbox when the module is activated. If the module is off, the flag keeps its old
        /// value and the recalculation below is skipped, although the change flags at the end are
        /// still raised.
        /// </summary>
        private void chkUrlaubTeilAbzug_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps the value from before the click so that only a real change triggers the
                // expensive recalculation.
                bool isOrg = this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv;

                if (Facade.Instance.IsUrlaubsTeilAbzugModulAktiviert())
                    this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv = this.chkUrlaubTeilAbzug.IsChecked.Value;

                // Only a real change of the flag marks the shadow tables for maintenance, requests
                // new entry calculation and recomputes the partial vacation days.
                if (isOrg != this.mitarbeiterWindow.IstUrlaubsTeilabzugAktiv)
                {
                    this.mitarbeiterWindow.NeedUpdateShadowTable = true;
                    this.mitarbeiterWindow.schattentabellenPflegen = true;
                    this.mitarbeiterWindow.NeedNewEntryCalculation = true;

                    this.SetUrlaubsTeilTage();
                }

                this.isChangedIstUrlaubsTeilAbtug = true;
                this.isChangedWorkDays = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// Toggles extended (historic) day definitions. Turning them on is refused while the shift
        /// module is active. Otherwise the historic mode becomes active only if the checkbox is set
        /// and the historic-working-time module is activated. Every path that gets past the refusal
        /// rebuilds working times and requests a shadow-table update and a recalculation.
        /// </summary>
        private void chkErwTagesdefinitionenAktiv_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When shifts are active, the user sees a message and the checkbox is reset.
                // Returning here leaves every flag and the historic state unchanged.
                if (this.chkErwTagesdefinitionenAktiv.IsChecked == true &&
                    GlobalCache.Instance.IsSchichtenModulAktiv)
                {
                    MessageBox.Show(SuiteI18N.Res("DialogMitarbeiterTab1BoxArbeitZeitMsgBoxDefKannNichtAktiviert"),
                        SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    this.chkErwTagesdefinitionenAktiv.IsChecked = false;
                    return;
                }

                this.mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv = this.chkErwTagesdefinitionenAktiv.IsChecked.Value &&
                                                                          Facade.Instance
                                                                              .IsHistorischeArbeitszeitenModulAktiviert();
                // Entering historic mode copies the user's current work days into historic
                // definitions. Leaving it closes all historic panels instead.
                if (this.mitarbeiterWindow.IstUserHistorisceArbeitZeitAktiv)
                    Facade.Instance.CloneWorkDaysToHistArbeitszeitDef(((User)this.mitarbeiterWindow
                        .SpeichernMitarbeiter.AbsUser).ID);
                else
                    this.CloseAllHistorishPanel();

                this.SetWorkTime();

                this.mitarbeiterWindow.NeedUpdateShadowTable = true;
                this.mitarbeiterWindow.schattentabellenPflegen = true;
                this.mitarbeiterWindow.NeedNewEntryCalculation = true;
                this.SetUrlaubsTeilTage();

                this.chkErwTagesdefinitionenAktiv_IsChanged = true;
                this.isChangedWorkDays = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// The sender here is the edited ArbeitszeitDefinition itself, not the control, and it is
        /// passed on to be applied to all open definitions. A sender of any other type throws
        /// InvalidCastException, which is logged.
        /// </summary>
        private void ControlTeilZeit_AddToOtherTags(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var changingObject = (ArbeitszeitDefinition)sender;
                this.AddToAllOpenDefinition(changingObject);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnFilterCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.expFilter.Visibility = Visibility.Collapsed;
                this.hideVorhang();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles the substitution-required switch. The change flag is raised first, so it is set
        /// even when the numeric control is not yet available.
        /// </summary>
        private void SbtnSubstitution_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.isChangedSubstitutionRequired = true;

                // set min value by value
                if (this.numObligatorySubstitutionNumber == null)
                    return;

                // A required substitution needs at least one substitute, so the minimum becomes 1;
                // without the requirement 0 is allowed.
                if (this.sbtnSubstitution.Value)
                    this.numObligatorySubstitutionNumber.MinValue = 1;
                else
                    this.numObligatorySubstitutionNumber.MinValue = 0;

                // Clamps the value up to the new minimum. For example, if ValueDefault() yields 0
                // and the switch is on, the value becomes 1.
                this.numObligatorySubstitutionNumber.Value = Math.Max(this.numObligatorySubstitutionNumber.MinValue,
                    this.numObligatorySubstitutionNumber.ValueDefault());

                this.isChangedObligatorySubstitutionNumber = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// A change to any weekday's deduction part only requests recalculation of entries and
        /// marks the work days dirty; nothing is computed here.
        /// </summary>
        private void controlTeilZeitAll_AbzugTeilChanged(object sender, TextChangedEventArgs e)
        {
            this.mitarbeiterWindow.NeedNewEntryCalculation = true;
            this.isChangedWorkDays = true;
        }

        private void numericTeilTageAll_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            this.isChangedWorkDays = true;
            this.mitarbeiterWindow.NeedNewEntryCalculation = true;
        }

        #region Tab Grunddaten

        /// <summary>
        /// Name and login changes also mark offline data as changed, since these values are part of
        /// the user's offline data.
        /// </summary>
        private void txtVorname_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.isChangedFirstName = true;
            this.isOffLineDataChanged = true;
        }

        private void txtNachname_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.isChangedSurName = true;
            this.isOffLineDataChanged = true;
        }

        private void chkHiddenUser_Click(object sender, RoutedEventArgs e)
        {
            this.isChangedAppVisible = true;
        }

        private void txtLoginname_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.isChangedLoginName = true;
            this.isOffLineDataChanged = true;
        }

        private void numObligatorySubstitutionNumber_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            this.isChangedObligatorySubstitutionNumber = true;
        }

        /// <summary>
        /// Clears the password box whenever it gets focus, so any earlier content is discarded and
        /// the user always types the full password anew.
        /// </summary>
        private void pwdPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            this.pwdPassword.Password = "";
        }

        /// <summary>
        /// Persists the ISO card ID when the card was changed. Blank text clears the card by saving
        /// 0. Text that converts to a positive number is saved. Anything else, such as unparseable
        /// input or a result of 0 or below, shows an error and throws. On success the save is
        /// queued for sync, the change flag is cleared and the stored value is loaded back into the
        /// control. Every failure path ends in a thrown Exception, which callers must handle.
        /// </summary>
        internal void SaveISOCardID()
        {
            if (!this.isChangeISOCard)
                return;
            bool isReversed = false;

            bool result;
            // A global setting decides whether IDs are byte-reversed. A missing or non-boolean
            // value falls back to not reversed.
            if (!bool.TryParse(Facade.Instance.GetGlobalParameter(UM4GlobaleEinstellung.ISOCardIDInvert.Description(), true),
                out result))
                isReversed = false;
            else
                isReversed = result;

            long iCIsoCardId = 0;
            bool IsNullValue = true;
            string sCIsoCardId = this.txtIsoCardId.Text.Trim();
            if (!string.IsNullOrWhiteSpace(sCIsoCardId))
            {
                IsNullValue = false;
                iCIsoCardId = this.ConvertToLong(sCIsoCardId, isReversed);
            }

            // Blank input (IsNullValue) is allowed through with ID 0 so that the card assignment
            // is removed. Non-blank input must convert to a value above 0.
            if (iCIsoCardId > 0 || IsNullValue)
                try
                {
                    if (Facade.Instance.SaveISOCardId(((User)this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID,
                            iCIsoCardId))
                    {
                        // After a successful save, the user change is queued for synchronisation
                        // with sub-type 1, on behalf of the logged-in user.
                        SyncManager.UpdateSyncObject(
                            new SyncObject
                            {
                                SyncTyp = SyncTypEnum.UserSyncTyp,
                                SubTyp = 1,
                                UserId = ((User)this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID
                            },
                            ((User)Facade.Instance.GetLoggedUser()).ID);
                        this.isChangeISOCard = false;
                    }
                    else
                    {
                        var message = string.Format(SuiteI18N.Res("MSgISOCardIdSaveError"), Environment.NewLine);
                        MessageBox.Show(message, SuiteI18N.Res("Programtitle"), MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        throw new Exception(message);
                    }
                }
                catch
                {
                    var message = string.Format(SuiteI18N.Res("MsgIsoCardAlreadyExists"), Environment.NewLine);
                    MessageBox.Show(message, SuiteI18N.Res("Programtitle"), MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    throw new Exception(message);
                }
            else
            {
                var message = string.Format(SuiteI18N.Res("MsgWrongSOCardIdMsg"), Environment.NewLine);
                MessageBox.Show(message, SuiteI18N.Res("Programtitle"), MessageBoxButton.OK,
                    MessageBoxImage.Error);
                throw new Exception(message);
            }


            // Only reached after a successful save. It reloads the control from the converted
            // number rather than from the raw text the user typed.
            this.LoadIDOCardId(iCIsoCardId);
        }

        /// <summary>
        /// Reads the UID of the tag currently on the NFC reader and shows it as the card ID.
        /// Nothing is saved here: the change flag makes SaveISOCardID persist it later. Without a
        /// reader the handler does nothing.
        /// </summary>
        private void btnAddIsoCardId_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mainWindow.nfcReader == null)
                    return;

                NFCTag nfcTag = null;
                // Connection errors are swallowed, so a failed connect leaves nfcTag null and ends
                // up at the "no chip" message below.
                try
                {
                    nfcTag = this.mainWindow.nfcReader.Connect();
                }
                catch (Exception)
                {
                }

                if (nfcTag == null)
                {
                    MessageBox.Show(SuiteI18N.Res("MsgNoNFCChip"));
                    return;
                }

                long id = NFCTag.BytesToInt64(nfcTag.GetID());

                this.LoadIDOCardId(id);
                this.isChangeISOCard = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(ex.Message, SuiteI18N.Res("Programtitle"), MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Turns the typed card ID into a number. It tries these forms in order: plain decimal,
        /// dash-separated hex bytes, and finally a hex string in which spaces are ignored. Any
        /// failure in the hex paths yields 0, which SaveISOCardID rejects. With isReversed set,
        /// each path goes through a HexUtil reversal.
        /// </summary>
        private long ConvertToLong(string IsoCardID, bool isReversed)
        {
            long iCIsoCardId;
            // Decimal is tried first, so input made only of digits is never read as hex. For
            // example, "1234" gives 1234, not 0x1234.
            if (long.TryParse(IsoCardID, out iCIsoCardId))
            {
                if (isReversed)
                    return HexUtil.LongToReverseHexLong(iCIsoCardId);
                return iCIsoCardId;
            }

            // Dash form: each part is one hex byte, placed in order into an array of at least 8
            // bytes that is then read with BitConverter.ToInt64. On a little-endian machine
            // "04-A1-B2" fills 04 A1 B2 00 00 00 00 00 and gives 0xB2A104 = 11706628. Extra parts
            // beyond eight are ignored, and a part above FF throws, which gives 0.
            if (IsoCardID.Contains("-"))
                try
                {
                    if (isReversed)
                    {
                        // This branch splits the text box contents again rather than the IsoCardID
                        // argument. The two are the same trimmed text when called from
                        // SaveISOCardID.
                        var sLongResult = this.txtIsoCardId.Text.Trim().Split('-');
                        var bBytes = new byte[Math.Max(8, sLongResult.Length)];
                        for (var i = 0; i < sLongResult.Length; i++)
                            bBytes[i] = Convert.ToByte(sLongResult[i], 16);

                        iCIsoCardId = HexUtil.LongToReverseHexLong(BitConverter.ToInt64(bBytes, 0));
                        return iCIsoCardId;
                    }

                    var result = this.txtIsoCardId.Text.Trim().Split('-');
                    var Bytes = new byte[Math.Max(8, result.Length)];
                    for (var i = 0; i < result.Length; i++)
                        Bytes[i] = Convert.ToByte(result[i], 16);

                    iCIsoCardId = BitConverter.ToInt64(Bytes, 0);
                }
                catch
                {
                    iCIsoCardId = 0;
                }
            else
                try
                {
                    if (isReversed)
                    {
                        iCIsoCardId = HexUtil.HexToreverseHexLong(IsoCardID);
                        return iCIsoCardId;
                    }

                    // Plain hex form with spaces removed. For example, "04 A1 B2" becomes
                    // "04A1B2", which is 0x04A1B2 = 303538.
                    var withoutBlank = IsoCardID.Replace(" ", "");
                    iCIsoCardId = Convert.ToInt64(withoutBlank, 16);
                }
                catch
                {
                    iCIsoCardId = 0;
                }

            return iCIsoCardId;
        }


        /// <summary>
        /// Only empties the text box and flags the change. SaveISOCardID then treats the blank text
        /// as a request to clear the card ID.
        /// </summary>
        private void btnDeleteIsoCardId_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtIsoCardId.Text = "";
                this.isChangeISOCard = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(ex.Message, SuiteI18N.Res("Programtitle"), MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Writes the user's ID and stored password onto the NFC tag as one UTF-8 NDEF text record.
        /// Nothing is written if there is no reader, no tag or no stored password. The record text
        /// is the ID and password between fixed markers; for ID 42 and password "x" it is
        /// "AZE-ID42AZE-PWxAZE-END".
        /// </summary>
        private void btnAddDatatoCard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mainWindow.nfcReader == null)
                    return;

                NFCTag nfcTag = null;
                try
                {
                    nfcTag = this.mainWindow.nfcReader.Connect();
                }
                catch (Exception)
                {
                }

                if (nfcTag == null)
                {
                    MessageBox.Show(SuiteI18N.Res("MsgNoNFCChip"));
                    return;
                }

                // Schreibe Benutzername und Passwort auf den Chip
                string username = ((User)this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID.ToString();

                var password = Facade.Instance.GetUM4Password((long)((User)this.mitarbeiterWindow.SpeichernMitarbeiter.AbsUser).ID);
                if (string.IsNullOrWhiteSpace(password))
                {
                    MessageBox.Show(SuiteI18N.Res("MsgNoPasswordFound"));
                    return;
                }

                var record = new NdefTextRecord
                {
                    Text = "AZE-ID" + username + "AZE-PW" + password + "AZE-END",
                    TextEncoding = NdefTextRecord.TextEncodingType.Utf8
                };

                var msg = new NdefMessage();
                msg.Add(record);
                // The serialized message is framed as follows: one 0x03 byte, a length field, the
                // message bytes, then 0xFE and 0x00. WriteAll then writes the whole frame to the
                // tag.
                var bytes = msg.ToByteArray();

                // Länge der Message vor das Array
                var lnegth = new byte[bytes.Length < 0xFF ? 1 : 3];
                if (bytes.Length < 0xFF)
                {
                    lnegth[0] = (byte)bytes.Length;
                }
                else
                {
                    lnegth[0] = 0xFF;
                    lnegth[1] = (byte)(bytes.Length >> 8 & 0xFF);
                    lnegth[2] = (byte)(bytes.Length & 0xFF);
                }

                // The buffer size is 1 marker byte + length field + message + 2 trailing bytes. A
                // 40-byte message therefore needs 1 + 1 + 40 + 2 = 44 bytes.
                var data = new byte[1 + lnegth.Length + bytes.Length + 2];
                var i = 0;
                data[i++] = 0x03;
                Array.Copy(lnegth, 0, data, i, lnegth.Length);
                i += lnegth.Length;
                Array.Copy(bytes, 0, data, i, bytes.Length);
                i += bytes.Length;
                data[i++] = 0xFE;
                data[i++] = 0x00;

                nfcTag.WriteAll(data);

                // The tag is released and the success message shown only after WriteAll returns. A
                // write error skips both and is logged by the outer catch.
                nfcTag.Dispose();
                nfcTag = null;
                MessageBox.Show(SuiteI18N.Res("MsgNFCTagWritten"));


                this.isOffLineDataChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// "Deletes" the card data by overwriting it with the same framing as
        /// btnAddDatatoCard_Click. The record carries ID -1 and an empty password, giving the text
        /// "AZE-ID-1AZE-PWAZE-END".
        /// </summary>
        private void btnDeleteDataInCard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mainWindow.nfcReader == null)
                    return;

                NFCTag nfcTag = null;
                try
                {
                    nfcTag = this.mainWindow.nfcReader.Connect();
                }
                catch (Exception)
                {
                }

                if (nfcTag == null)
                {
                    MessageBox.Show(SuiteI18N.Res("MsgNoNFCChip"));
                    return;
                }

                var username = (-1).ToString();
                var password = "";

                var record = new NdefTextRecord
                {
                    Text = "AZE-ID" + username + "AZE-PW" + password + "AZE-END",
                    TextEncoding = NdefTextRecord.TextEncodingType.Utf8
                };

                var msg = new NdefMessage();
                msg.Add(record);
                var bytes = msg.ToByteArray();

                // Länge der Message vor das Array
                var lnegth = new byte[bytes.Length < 0xFF ? 1 : 3];
                if (bytes.Length < 0xFF)
                {
                    lnegth[0] = (byte)bytes.Length;
                }
                else
                {
                    lnegth[0] = 0xFF;
                    lnegth[1] = (byte)(bytes.Length >> 8 & 0xFF);
                    lnegth[2] = (byte)(bytes.Length & 0xFF);
                }

                var data = new byte[1 + lnegth.Length + bytes.Length + 2];
                var i = 0;
                data[i++] = 0x03;
                Array.Copy(lnegth, 0, data, i, lnegth.Length);
                i += lnegth.Length;
                Array.Copy(bytes, 0, data, i, bytes.Length);
                i += bytes.Length;
                data[i++] = 0xFE;
                data[i++] = 0x00;

                nfcTag.WriteAll(data);

                nfcTag.Dispose();
                nfcTag = null;
                MessageBox.Show(SuiteI18N.Res("MsgNFCTagWritten"));

                this.isOffLineDataChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Checking "no e-mail" clears and locks the address field. Unchecking only unlocks it, so
        /// the cleared address is not restored.
        /// </summary>
        private void chcIsLeerEmail_Click(object sender, RoutedEventArgs e)
        {
            if (this.chcIsLeerEmail.IsChecked == true)
            {
                this.txtEmail.Text = "";
                this.txtEmail.IsEnabled = false;
            }
            else
                this.txtEmail.IsEnabled = true;
        }

        private void txtIsoCardId_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.isChangeISOCard = true;
        }

        #endregion

        #region Tab Arbeitszeit Einstellungen

        /// <summary>
        /// IsChecked.Value throws when the checkbox reports null. That exception is caught and
        /// logged, and the flags then stay unchanged.
        /// </summary>
        private void chkMaxArbeitsZeit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.mitarbeiterWindow.IstMaxArbeitsZeitAktiv = this.chkMaxArbeitsZeit.IsChecked.Value;
                this.SetVisibleOfMaxArbeitsZeit();
                this.isChangedMaxArbeitsZeit = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkZuschlagAktiv_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Surcharge changes go straight to the window's DataChangedZE flag rather than to
                // a local change flag.
                this.mitarbeiterWindow.IstZuschlagAktiv = this.chkZuschlagAktiv.IsChecked.Value;
                this.mitarbeiterWindow.DataChangedZE = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void timeMaxArbeitsZeitMO_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void timeMaxArbeitsZeit_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.isChangedMaxArbeitsZeit = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion

        #region UserBild

        /// <summary>
        /// Resets the picture state and then fills it from one of three sources. A file path is
        /// resized to a temporary file, shown and kept as bytes for saving. A user ID loads the
        /// stored picture from the database. With neither, or when the chosen source yields no
        /// image, the placeholder is shown. A user ID of 0 disables both picture buttons and shows
        /// neither the image nor the placeholder.
        /// </summary>
        private void SetUserBild(string filePath = null, ulong? userId = null)
        {
            // Clearing UserBildArray first means that deleting the picture, or a failed load,
            // leaves null bytes for SaveUserBild to store.
            this.userBild.Source = null;
            this.UserBildArray = null;
            this.userBild.Visibility = Visibility.Collapsed;
            this.LeerBild.Visibility = Visibility.Collapsed;
            this.btnAddBild.IsEnabled = true;
            this.btnDeleteBild.IsEnabled = true;

            if (filePath != null)
            {
                var resizeFile = FileUtil.ResizePhotoToTemp(filePath);
                if (!string.IsNullOrWhiteSpace(resizeFile))
                {
                    var imgsource = new BitmapImage();

                    imgsource.BeginInit();
                    // OnLoad reads the whole image during EndInit, so the temporary file can be
                    // deleted further down while the image stays displayed.
                    imgsource.CacheOption = BitmapCacheOption.OnLoad;
                    imgsource.UriSource = new Uri(resizeFile, UriKind.Absolute);
                    imgsource.EndInit();


                    this.userBild.Source = imgsource;
                    this.UserBildArray = FileUtil.ImageToBytes(resizeFile);
                    this.userBild.Visibility = Visibility.Visible;
                    // The bytes are taken from the resized temporary file before it is deleted, so
                    // what gets saved matches what is shown.
                    FileUtil.FileDelete(resizeFile);
                    return;
                }
            }
            else if (userId != null)
            {
                if (userId == 0)
                {
                    this.btnAddBild.IsEnabled = false;
                    this.btnDeleteBild.IsEnabled = false;
                    return;
                }

                // A picture loaded from the database only updates the display and BildId;
                // UserBildArray stays null, because nothing needs saving until the picture
                // changes.
                var ArrayBild = Facade.Instance.ErmittleUserBild((ulong)userId);
                if (ArrayBild != null && ArrayBild.data != null)
                {
                    var imgsource = FileUtil.BytesToImage(ArrayBild.data);
                    this.userBild.Source = imgsource;
                    this.userBild.Visibility = Visibility.Visible;

                    this.mitarbeiterWindow.mitarbeiterOne.BildId = ArrayBild.dataId;
                    return;
                }
            }

            this.LeerBild.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stores the current picture bytes when the picture was changed. It keeps the BildId
        /// returned by the facade and queues a user sync with sub-type 9. The change flag is
        /// cleared even if the save throws, so a later call does nothing until the picture changes
        /// again.
        /// </summary>
        public void SaveUserBild()
        {
            if (!this.isChangedUserBild)
                return;

            try
            {
                this.mitarbeiterWindow.mitarbeiterOne.BildId = Facade.Instance.SaveUserBild(this.mitarbeiterWindow.mitarbeiterOne.ID, this.mitarbeiterWindow.mitarbeiterOne.BildId, this.UserBildArray);
                SyncManager.UpdateSyncObject(new SyncObject { SyncTyp = SyncTypEnum.UserSyncTyp, SubTyp = 9, UserId = this.mitarbeiterWindow.mitarbeiterOne.ID }, ((User)Facade.Instance.GetLoggedUser()).ID);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

            this.isChangedUserBild = false;
        }

        /// <summary>
        /// Lets the user pick an image file and shows it through SetUserBild, marking the picture
        /// as changed for the next SaveUserBild.
        /// </summary>
        private void btnAddBild_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = @"*.jpg, *.png, *.bmp|*.jpg;*.png;*.bmp;";
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    using (new WaitCursor())
                    {
                        string filepath = dialog.FileName;
                        string destPath;
                        // The extension test is case-sensitive, so ".PNG" takes the resize branch.
                        // Either way, SetUserBild resizes the chosen file again into its own
                        // temporary copy.
                        if (System.IO.Path.GetExtension(dialog.FileName).Contains("png"))
                        {
                            destPath = filepath;
                        }
                        else
                        {
                            destPath = FileUtil.ResizePhotoToTemp(filepath);
                        }


                        this.SetUserBild(destPath);
                        this.isChangedUserBild = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Calling SetUserBild without arguments shows the placeholder and clears the bytes.
        /// Raising the flag makes SaveUserBild store that empty picture.
        /// </summary>
        private void btnDeleteBild_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.SetUserBild();
                this.isChangedUserBild = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        #endregion
    }
}
