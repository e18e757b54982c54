/*
 * Turns the errors and disc states reported by asynchronous move or write events into messages for
 * the user. Each handler class is built with the event arguments and a display target, which is
 * the no-disc page or an owner window. Its NotifyUser method reads the event's Error, and for
 * Disc_Error also its Data, to choose a resource key. Keys are resolved through the S extension,
 * which both classes reach by implementing ExtensionsInterfaceToHandleStringResource. Disc_Error
 * writes the result into two text lines on the page, while Disc_Writing_Error opens a message
 * dialog and in two cases also sets the plugin's static restart flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using System.Windows;
using System.Windows.Resources;

using Obrinix.Presentation.ComDef;

using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Exception;

using Obrinix.Presentation.ScheduleDialog;

using Move = Obrinix.Common.Move;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// Gives every ExtensionsInterfaceToHandleStringResource a short lookup for localized strings.
    /// </summary>
    public static class ExtensionsInterfaceToHandleStringResourceImplementaion
    {
        public static string S(this ExtensionsInterfaceToHandleStringResource @this, string key)
        {
            // A key that is missing or whose resource is not a string falls back to the key
            // itself, so a message is never null.
            string resource = GetString.GetResourceFromResourceDictionary(key);
            // A missing key comes back unchanged, so callers that pass the result to String.Format
            // still get text: a bare key such as WRT_ERR_111 has no {0} placeholder, and Format
            // returns it as it is.
            return resource ?? key;
        }
    }

    /// <summary>
    /// Puts the disc status message on the no-disc page; both text lines are always set, with the
    /// second one cleared.
    /// </summary>
    public class Disc_Error : ExtensionsInterfaceToHandleStringResource
    {
        /// <summary>
        /// Event arguments for this handler. Error is checked first, and Data, the DiscStatus, is
        /// only read when Error is null.
        /// </summary>
        private AsyncEventWithDataArgs<DiscStatus> _e;
        /// <summary>
        /// Page whose textLine1 and textLine2 NotifyUser overwrites; this class writes to it but
        /// never reads it.
        /// </summary>
        private SubPageDiscNotAvailable _pageNoDisc;
        private bool _isDVD;
        /// <summary>
        /// Selects the BD wording for a full disc.
        /// </summary>
        private bool _isBD;
        private bool _isSQV;

        // Constructors
        public Disc_Error(AsyncEventWithDataArgs<DiscStatus> e, SubPageDiscNotAvailable page, bool isDVD, bool isBD, bool isSQV)
        {
            // e and page are stored without any check, and NotifyUser dereferences both, so
            // neither may be null by the time it runs.
            _e = e;
            _pageNoDisc = page;
            _isDVD = isDVD;
            _isBD = isBD;
            _isSQV = isSQV;
        }

        // Methods
        public void NotifyUser()
        {
            // An error takes priority over the disc status; only a lack of space gets its own
            // message.
            if (_e.Error != null)
            {
                // For any other exception type, as yields null, and the error goes to the general
                // WRT_ERR_003 message in the else branch.
                WritingException ex = _e.Error as WritingException;

                // The null test must come before EventCode is read.
                if (ex != null && ex.EventCode == Move.WritingEvent.NO_ENOUGH_DISPACE)
                {
                    _pageNoDisc.textLine1.Text = this.S("WRT_ERR_007");
                    // The second line is cleared so that no text from an earlier message stays
                    // below the new one.
                    _pageNoDisc.textLine2.Text = "";
                }
                else
                {
                    _pageNoDisc.textLine1.Text = this.S("WRT_ERR_003");
                    _pageNoDisc.textLine2.Text = "";
                }
                // Returning here skips the status switch, so a disc status that arrives together
                // with an error is never shown.
                return;
            }

            // Any status other than these three leaves the page text unchanged.
            switch (_e.Data)
            {
                case DiscStatus.FULL_DISC:
                    // The DVD text is the default, and only a BD disc replaces it.
                    _pageNoDisc.textLine1.Text = this.S("WRT_ERR_004_DVD");
                    // For example, with isBD false and isSQV true the DVD text stays, because
                    // _isBD is the only flag checked here.
                    if (_isBD)
                    {
                        _pageNoDisc.textLine1.Text = this.S("WRT_ERR_004_BD");
                    }
                    _pageNoDisc.textLine2.Text = "";
                    break;

                case DiscStatus.WRONG_DISC:
                    _pageNoDisc.textLine1.Text = this.S("WRT_ERR_005");
                    _pageNoDisc.textLine2.Text = "";
                    break;

                case DiscStatus.NOT_WRITABLE_DISC:
                    _pageNoDisc.textLine1.Text = this.S("WRT_ERR_006");
                    _pageNoDisc.textLine2.Text = "";
                    break;
            }
        }
    }

    /// <summary>
    /// Shows one error dialog for a failed move or write, and the generic message when the error is
    /// unknown.
    /// </summary>
    public class Disc_Writing_Error : ExtensionsInterfaceToHandleStringResource
    {
        /// <summary>
        /// Only the Error of these arguments decides the message. A null Error matches no branch
        /// and leads straight to the generic WRT_ERR_118.
        /// </summary>
        private AsyncEventWithNoDataArgs _e;
        /// <summary>
        /// Owner window passed unchanged to every dialog this handler opens.
        /// </summary>
        private Window _owner;

        // Constructors
        public Disc_Writing_Error(AsyncEventWithNoDataArgs e, Window o)
        {
            _e = e;
            _owner = o;
        }

        // Methods
        public void NotifyUser()
        {
            // Declared inside NotifyUser, so each call starts with the error marked unknown.
            bool isKnownError = false;

            // Marking the error as known inside the lambda is what stops the generic fallback
            // message at the end.
            Action<string> printErrorMessageBoxForUserWithDefaultOwner = 
                (string textMsg) =>
                    {
                        isKnownError = true;
                        // A new dialog is created for each message. Each branch calls the lambda
                        // at most once, and the fallback runs only when no branch called it, so
                        // every call to NotifyUser opens exactly one dialog.
                        MessageDialog obrinixMessageDialog = new MessageDialog();
                        obrinixMessageDialog.ObrinixMessageDialog(textMsg, DialogType.ERROR, this._owner, IconType.NONE, true);
                    };

            // Both casts run before any branch. An error of neither type leaves both null and
            // reaches the fallback, unless it matched one of the three type checks.
            MoveException mEx = _e.Error as MoveException;
            WritingException wEx = _e.Error as WritingException;

            #region decide appropriate msg
            // The exception type is checked before the event code, so these three types take
            // precedence over any code.
            if (_e.Error is InvalidOperationException)
            {
                // The is test also matches derived types, so any subclass of
                // InvalidOperationException gets WRT_ERR_107 as well.
                printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_107"));
            }
            else if (_e.Error is ArgumentNullException)
            {
                // Messages that span lines receive Environment.NewLine as the {0} argument.
                printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_111"), Environment.NewLine));
            }
            else if (_e.Error is TimeoutException)
            {
                printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_122"));
            }
            else if (mEx != null)
            {
                #region MoveException
                // Each MoveEvent listed here maps to one key. A code that is not listed hits
                // default, leaves isKnownError false, and ends with the generic message.
                switch (mEx.EventCode)
                {
                    case Move.MoveEvent.LONELY_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_101"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.INSUFFICIENT_PARTITION_SPACE:
                        // WRT_ERR_102_129 is also used for NO_RECORD_DATA, so both codes show the
                        // same text.
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_102_129"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.TRASH_FILE:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_103"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.PARTITION_GROW_FAIL:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_104"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.NORMAL_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_105"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.INSUFFICIENT_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_106"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.READ_DIR_INFO_ERROR:
                        // Unlike its neighbours, this key is shown without String.Format, so no
                        // line break is filled in.
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("M_EXPORT_120"));
                        break;

                    case Move.MoveEvent.NO_ADVANCE_FDDATA:
                        // The MoveEvent of this name maps to WRT_ERR_119, while the WritingEvent
                        // of the same name below uses WRT_ERR_111.
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_119"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.NOT_ENOUGH_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_120"), Environment.NewLine));
                        break;

                    case Move.MoveEvent.NO_DVD_DATA:
                        // M_EXPORT_129 is shared with WritingEvent.NO_DVD_DATA.
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("M_EXPORT_129"), Environment.NewLine));
                        break;
                    case Move.MoveEvent.CANNOTSUPPORTSPHEVENTSET:
                        // For example, a MoveException with CANNOTSUPPORTSPHEVENTSET opens one
                        // EAS_ERR_009 dialog and sets ShouldRestart once that call returns. The
                        // error is then marked known, so WRT_ERR_118 is skipped.
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("EAS_ERR_009"), Environment.NewLine));
                        // After this error the plugin is flagged to restart.
                        BDDVDMoveBoot.ShouldRestart = true;
                        break;

                    case Move.MoveEvent.NO_RECORD_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_102_129"), Environment.NewLine));
                        break;
                    default:
                        break;
                }
                #endregion
            }
            else if (wEx != null)
            {
                #region Eject Indication

                // These cases call the same lambda, so they also mark the error as known. A code
                // that is in neither list hits default and gets the generic message.
                switch (wEx.EventCode)
                {
                    case Move.WritingEvent.Universal:
                        // The three Universal codes differ only in their keys: WRT_ERR_108, 109
                        // and 125.
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_108"));
                        break;

                    case Move.WritingEvent.Universal_WithoutEject:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_109"));
                        break;

                    case Move.WritingEvent.Universal_WithNoFinalize:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_125"));
                        break;

                    case Move.WritingEvent.NO_KNOWN_FORMAT:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_110"));
                        break;

                    // These disc conditions show no message here and fall through to the generic
                    // message below.
                    case Move.WritingEvent.VIRGIN_DISC:
                    case Move.WritingEvent.EMPTY_DISC:
                    case Move.WritingEvent.BDR_RESERVED_TRACK_FULL:
                    case Move.WritingEvent.BDR_RESERVED_TRACK_POW_CALIB_AREA_EMPTY:
                    case Move.WritingEvent.BDR_NOT_ENOUGH_SPACE_1layer:
                    case Move.WritingEvent.BDR_NOT_ENOUGH_SPACE_2layer:
                    case Move.WritingEvent.BLUE_RAY_TRANSFER_DISC:
                    case Move.WritingEvent.BRU_ERROR_OUTER_TRACK_USED:
                    case Move.WritingEvent.BRU_ERROR_INNER_TRACK_USED:
                    case Move.WritingEvent.BRU_ERROR_REQUIREDZONE_FULL:
                    case Move.WritingEvent.BRU_ERROR_SPARE_AREA_USED:
                    case Move.WritingEvent.BRU_ERROR_IPS_AREA_TOO_SMALL:
                    case Move.WritingEvent.BDR_NOT_ENOUGH_MEMORY:
                        // For example, EMPTY_DISC breaks here with isKnownError still false, so
                        // the user sees WRT_ERR_118.
                        break;

                    case Move.WritingEvent.BDR_INCOMPATIBLE_SERIAL_NO_USED:
                        // Same key and formatting as the ArgumentNullException branch.
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_111"), Environment.NewLine));
                        break;

                    case Move.WritingEvent.INSERT_NONSUPPORTED_MEDIA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_112"), Environment.NewLine));
                        break;

                    case Move.WritingEvent.CANNOT_USEDVD:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_113"));
                        break;

                    case Move.WritingEvent.BLURAYTOOSMALL:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_126"));
                        break;

                    case Move.WritingEvent.DUALTOOSMALL:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_127"));
                        break;

                    case Move.WritingEvent.SQVTOOLONG:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_128"));
                        break;

                    case Move.WritingEvent.DISC_REJECT:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_114"));
                        break;

                    case Move.WritingEvent.DISC_NO_SUPPORTED_FORMAT:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_115"));
                        break;

                    case Move.WritingEvent.DISC_NO_SUPPORTED_ENCRYPT_TYPE:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_116"));
                        break;

                    case Move.WritingEvent.NO_DVD_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("M_EXPORT_129"), Environment.NewLine));
                        break;
                    case Move.WritingEvent.NO_ADVANCE_FDDATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_111"), Environment.NewLine));
                        break;
                    case Move.WritingEvent.NO_RECORD_DATA:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("WRT_ERR_102_129"), Environment.NewLine));
                        break;

                    case Move.WritingEvent.CANNOTSUPPORTSPHEVENTSET:
                        printErrorMessageBoxForUserWithDefaultOwner(String.Format(this.S("EAS_ERR_009"), Environment.NewLine));
                        // Sets the same static restart flag as the MoveEvent case of the same
                        // name.
                        BDDVDMoveBoot.ShouldRestart = true;
                        break;

                    case Move.WritingEvent.fileisnotContinuous:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_123"));
                        break;

                    case Move.WritingEvent.externpartitionoffsizezero:
                        printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_124"));
                        break;

                    default:
                        break;
                }

                #endregion
            }
            #endregion

            // Covers a null error, unmatched types, and unmatched or silent event codes.
            if (!isKnownError)
            {
                // Goes through the same lambda, so the fallback also opens a single ERROR dialog
                // with no icon for the same owner window.
                printErrorMessageBoxForUserWithDefaultOwner(this.S("WRT_ERR_118"));
            }
        }
    }
}
