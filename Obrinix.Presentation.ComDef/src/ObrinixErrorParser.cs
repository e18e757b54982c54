/*
 * Turns the outcome of a device Web API call, passed as an async event-args object, into a
 * user-facing error message from GetString's dictionaries. GetErrorWords picks a per-operation
 * parser by ERRORSOURCE. Each parser checks that the args have the expected response type and
 * sends a transport exception to GetCommonReason; otherwise it maps the response's errorcode to a
 * resource key. In those switches errorcode 0 leaves the result null, meaning nothing to report.
 * Null or mistyped args give the generic VID_ERR_003 text. Some keys are format strings filled
 * with a newline, the numeric code or the device's name.
 */
using System;
using System.Net;
using Obrinix.Business;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixErrorParser
    {
        /// <summary>
        /// e must be the event args of the same operation that errorsource names; a mismatch is
        /// caught by the parser's type check and reported as the generic VID_ERR_003 text.
        /// </summary>
        static public string GetErrorWords(DeviceService ds, Object e, ERRORSOURCE errorsource)
        {
            string strReason = null;

            switch (errorsource)
            {
                case ERRORSOURCE.ERROR_SCHEDULE_DELETE:
                    strReason = GetDeleteScheduleErrorReason(ds, e);
                    break;


                case ERRORSOURCE.ERROR_SCHEDULE_MODIFY:
                    strReason = GetModityScheduleErrorReason(ds, e);
                    break;


                case ERRORSOURCE.ERROR_SCHEDULE_CREATE:
                    strReason = GetCreateScheduleErrorReason(ds, e);
                    break;


                case ERRORSOURCE.ERROR_FAILEDSCHEDULE_DELETE:
                    strReason = GetFailedScheduleDeleteErrorReason(ds, e);
                    break;


                case ERRORSOURCE.ERROR_SCHEDULE_GETCONFLICT:
                    strReason = GetConflictErrorReason(ds, e);
                    break;


                case ERRORSOURCE.ERROR_VIDEO_DELETE:
                    strReason = GetVideoDeleteReason(ds, e);
                    break;


                case ERRORSOURCE.ERROR_VIDEO_MODITY:
                    strReason = GetTitleModityReason(ds, e);
                    break;

                case ERRORSOURCE.ERROR_SCHEDULE_GETHDDLIST:
                    strReason = GetHddlistErrorReason(ds, e);
                    break;

                case ERRORSOURCE.ERROR_VIDEO_MODIFY_RENAME:
                    strReason = GetTitleRenameReason(ds, e);
                    break;

                default:
                    break;
            }

            // Null when errorsource has no case above or when the chosen parser found a success
            // code.
            return strReason;
        }


        /// <summary>
        /// Web API
        /// </summary>
        private static string GetCommonReason(DeviceService ds, Exception error, bool isOperationOfBdrVideo = false)
        {
            // Maps a transport exception to a message. A WebException with ConnectFailure gives
            // VID_ERR_001. A protocol error gives VID_ERR_002 for 403, VID_ERR_003 for 400, and
            // VID_ERR_019 for 500 only when isOperationOfBdrVideo is set. Every other WebException
            // outcome falls back to VID_ERR_001; for example, a 500 on a non-BDR call or a 404
            // both end there. An exception that is not a WebException gets VID_ERR_003. ds is not
            // read here.
            string strReason = null;

            WebException exp = error as WebException;

            if (null != exp)
            {
                // ConnectFailure is tested before the HTTP status, because a response and status
                // code exist only for protocol errors.
                if (WebExceptionStatus.ConnectFailure == exp.Status)
                {
                    strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_001") as string;
                }
                else if (WebExceptionStatus.ProtocolError == exp.Status)
                {
                    HttpWebResponse response = (HttpWebResponse)exp.Response;
                    if (null != response)
                    {
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.Forbidden:
                                // The text is a format string; "\n" fills its placeholder so the
                                // message breaks onto a second line.
                                strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_002"), "\n");
                                break;
                            case HttpStatusCode.BadRequest:
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                                break;
                            case HttpStatusCode.InternalServerError:
                                {
                                    // For non-BDR calls a 500 leaves strReason null here, so it
                                    // falls through to the VID_ERR_001 fallback below.
                                    if (isOperationOfBdrVideo)
                                    {
                                        strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_019"), "\n");
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Reached by any WebException still without a message, including unlisted statuses
                // and a protocol error with no response.
                if (null == strReason)
                    strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_001") as string;
            }

            // Also covers the case where the VID_ERR_001 lookup itself returned null.
            return strReason ?? GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
        }


        #region webApi


        /// <summary>
        /// schedule delete
        /// </summary>
        private static string GetDeleteScheduleErrorReason(DeviceService ds, Object e)
        {
            // A set Error takes precedence over the response. Otherwise ag.Data is read without a
            // null check, so a call that finished without error is expected to carry a response.
            // Codes -1, -3, 4000 and 4100 share STB_E_SCH_101. Codes 803, 820, 845 and 860 are
            // shown by number; for example, 845 is substituted into the VID_ERR_025 text.
            string strReason = null;

            // The type test names one closed generic type, so args from another operation, such as
            // TitleDeleteResponse args, fail here and get VID_ERR_003 instead of a wrong code
            // mapping.
            if (null != e && e is AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ReservedInfoDeleteResponse>)
            {
                AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ReservedInfoDeleteResponse> ag = e as AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ReservedInfoDeleteResponse>;

                if (null != ag.Error)
                {
                    // Schedule calls leave the BDR flag false, so an HTTP 500 here ends as the
                    // VID_ERR_001 text.
                    strReason = GetCommonReason(ds, ag.Error);
                }
                else
                {
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                            break;
                        case -2:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_100") as string;
                            }
                            break;
                        case -1:
                        case -3:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_101") as string;
                            }
                            break;
                        case 4000:
                        case 4100:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_101") as string;
                            }
                            break;
                        case 803:
                        case 820:
                        case 845:
                        case 860:
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), ag.Data.errorcode);
                            break;
                        case 804:
                            // 804 has its own message here, while the update parser maps the same
                            // code to VID_ERR_018 and the failed-list parser to VID_ERR_009.
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_008") as string;
                            break;
                        default:
                            {
                                // Any unlisted nonzero code, positive or negative, gets the
                                // generic VID_ERR_003 text without its number.
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                            }
                            break;
                          
                    }
                }
            }
            else
            {
                // Reached when e is null or carries a different response type.
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }

        /// <summary>
        /// schedule update
        /// </summary>
        private static string GetModityScheduleErrorReason(DeviceService ds, Object e)
        {
            // Uses the same Error-then-errorcode order as the delete parser but with its own
            // table. 804 gives VID_ERR_018, 805 gives VID_ERR_014 and 830 gives VID_ERR_011. Codes
            // 820, 845, 853 and 860 are shown by number through VID_ERR_025. Code 803, which the
            // delete and create parsers show by number, falls to the generic default here.
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<ReservedInfoUpdateResponse>)
            {
                AsyncEventWithDataArgs<ReservedInfoUpdateResponse> ag = e as AsyncEventWithDataArgs<ReservedInfoUpdateResponse>;

                if (null != ag.Error)
                {
                    strReason = GetCommonReason(ds, ag.Error);
                }
                else
                {                    
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                            break;
                        case 804:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_018") as string;
                            }
                            break;
                        case 805:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_014") as string;
                            }
                            break;
                        case 820:
                        case 845:
                        case 853:
                        case 860:
                            {
                                strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), ag.Data.errorcode);
                            }
                            break;
                             
                        case 830:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_011") as string;
                            }
                            break;                        
                        default:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                            }
                            break;
                    }
                }
            }
            else
            {
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }

        /// <summary>
        /// failed recording list delete
        /// </summary>
        private static string GetFailedScheduleDeleteErrorReason(DeviceService ds, Object e)
        {
            // Maps failed-list delete codes. -2 gives STB_E_SCH_080, and -1, -3, 4000 and 4100
            // give STB_E_SCH_081. In the 3xx group, 301 gives VID_ERR_006, 302, 304 and 309 give
            // VID_ERR_004, and 303 gives VID_ERR_005. That 3xx mapping is the same as the one in
            // GetHddlistErrorReason.
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<RecNgListDeleteResponse>)
            {
                AsyncEventWithDataArgs<RecNgListDeleteResponse> ag = e as AsyncEventWithDataArgs<RecNgListDeleteResponse>;

                if (null != ag.Error)
                {
                    strReason = GetCommonReason(ds, ag.Error);
                }
                else
                {
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                            break;
                        case -2:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_080") as string;
                            }
                            break;
                        case -1:
                        case -3:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_081") as string;
                            }
                            break;

                        case 301:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_006") as string;
                            }
                            break;
                        case 302:
                        case 304:
                        case 309:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_004") as string;
                            }
                            break;
                        
                        case 303:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_005") as string;
                            }
                            break;
                        // 260 and 804 share one message here.
                        case 260:
                        case 804:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_009") as string;
                            }
                            break;
                            

                        case 4000:
                        case 4100:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_081") as string;
                            }
                            break;                        
                       
                        
                        default:
                            {
                                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                            }
                            break;
                    }
                }
            }
            else
            {
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }


        /// <summary>
        /// conlict video list getting error
        /// </summary>
        private static string GetConflictErrorReason(DeviceService ds, Object e)
        {
            // Only 803 has a dedicated text, filled with a newline. Codes 820, 845 and 860 are
            // shown by number, and every other nonzero code gives VID_ERR_003.
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ConflictListGetResponse>)
            {
                AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ConflictListGetResponse> ag = e as AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.ConflictListGetResponse>;

                if (null != ag.Error)
                {
                    strReason = GetCommonReason(ds, ag.Error);
                }
                else
                {
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                        break;
                        case 803:
                        {
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_016"), "\n");
                        }
                        break;
                                            
                        case 820:
                        case 845:
                        case 860:

                        {
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), ag.Data.errorcode);
                        }
                        break;
                        default:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                        }
                        break;
                    }
                }
            }
            else
            {
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }

        /// <summary>
        /// schedule create
        /// </summary>
        private static string GetCreateScheduleErrorReason(DeviceService ds, Object e)
        {
            // The media-remaining alert is checked before the error code. A response with
            // mediaRemainAlertId 1 therefore yields VID_ERR_010 even when errorcode is 0, and its
            // errorcode is not examined.
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<ReservedInfoCreateResponse>)
            {
                AsyncEventWithDataArgs<ReservedInfoCreateResponse> ag = e as AsyncEventWithDataArgs<ReservedInfoCreateResponse>;

                if (null != ag.Error)
                {
                    strReason = GetCommonReason(ds, ag.Error);
                }
                else if (ag.Data.mediaRemainAlertId == 1)
                {
                    strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_010") as string;
                }
                else
                {
                    // Covers creation codes: -2 gives STB_E_SCH_060, and -1 and -3 give
                    // STB_E_SCH_061. 831 fills a newline into VID_ERR_015, and 836 and 841 have
                    // their own texts.
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                        break;
                        case -2:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_060") as string;
                        }
                        break;
                        case -1:
                        case -3:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_061") as string;
                        }
                        break;

                        case 803:
                        case 820:
                        case 845:
                        case 860:
                        {
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), ag.Data.errorcode);
                        }
                        break;
                        case 830:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_011") as string;
                        }
                        break;
                        case 831:
                        {
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_015"), "\n");
                        }
                        break;
                        case 836:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_012") as string;
                        }
                        break;
                        case 841:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_013") as string;
                        }
                        break;

                        // 2000 and 2100 reuse the STB_E_SCH_061 text given for -1 and -3.
                        case 2000:
                        case 2100:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("STB_E_SCH_061") as string;
                        }
                        break;
                        case 2300:
                        {
                           // This is the only place in the class that reads ds; its
                           // Properties.Name fills the message placeholder. A caller reporting
                           // creation failures must pass a device service, while every other path
                           // ignores ds.
                           strReason = string.Format(GetString.GetResourceFromResourceDictionary("STB_E_SCH_062") as string, ds.Properties.Name);
                        }
                        break;
                        default:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                        }
                        break;
                    }
                }
            }
            else
            {
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }


        /// <summary>
        /// video delete
        /// </summary>
        private static string GetVideoDeleteReason(DeviceService ds, Object e)
        {
            // On a transport error, the call's AppData decides the BDR flag, which only affects
            // how an HTTP 500 is worded. Otherwise, 874 to 877 map to VID_ERR_021, 023, 022 and
            // 024, so the key order does not follow the code order.
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<TitleDeleteResponse>)
            {
                AsyncEventWithDataArgs<TitleDeleteResponse> ag = e as AsyncEventWithDataArgs<TitleDeleteResponse>;

                if (null != ag.Error)
                {
                    // The flag is set only when AppData is a string exactly equal to "BDR"
                    // (ordinal, case-sensitive); null or any other value leaves it false.
                    bool isOperationOfBdrVideo = (null != ag.AppData) && ag.AppData is string && (ag.AppData as string) == "BDR";

                    strReason = GetCommonReason(ds, ag.Error, isOperationOfBdrVideo);
                }
                else
                {
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                        break;
                        case 874:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_021");
                        }
                        break;
                        case 875:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_023");
                        }
                        break;
                        case 876:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_022");
                        }
                        break;
                        case 877:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_024");
                        }
                        break;
                        case 902:
                        {
                            // The text for 902 depends on the network state at the moment the
                            // error is parsed, not when the call failed: VID_ERR_027 when the
                            // check returns true, VID_ERR_028 otherwise.
                            if (CheckMoudle.Instance.CheckNetworkState())
                            {
                                strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_027"), "\n");
                            }
                            else
                            {
                                strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_028"), "\n");
                            }
                        }
                        break;
                        case 905:
                        {
                            // 905 and 10100 use M_EXPORT texts rather than VID_ERR ones.
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("M_EXPORT_129"), "\n");
                        }
                        break;

                        case 10100:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("M_EXPORT_87") as string;
                        }
                        break;
                        default:
                        {
                            // Unlike the schedule parsers, an unlisted code is shown by number.
                            // For example, errorcode 900 is formatted into VID_ERR_025, so the
                            // user sees the raw value.
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), ag.Data.errorcode);
                        }
                        break;
                    }
                }
            }
            else
            {
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }


        /// <summary>
        /// title modify
        /// </summary>
        private static string GetTitleModityReason(DeviceService ds, Object e)
        {
            // Applies the same BDR rule as video delete to title updates. 874, 875 and 876 map to
            // VID_ERR_032, 034 and 033, and any other nonzero code is shown by number through
            // VID_ERR_025.
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<TitleUpdateResponse>)
            {
                AsyncEventWithDataArgs<TitleUpdateResponse> ag = e as AsyncEventWithDataArgs<TitleUpdateResponse>;

                if (null != ag.Error)
                {
                    bool isOperationOfBdrVideo = (null != ag.AppData) && ag.AppData is string && (ag.AppData as string) == "BDR";

                    strReason = GetCommonReason(ds, ag.Error, isOperationOfBdrVideo);
                }
                else
                {
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                        break;
                        case 874:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_032");
                        }
                        break;
                        case 875:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_034");
                        }
                        break;
                        case 876:
                        {
                            strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_033");
                        }
                        break;
                        default:
                        {
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), ag.Data.errorcode);
                        }
                        break;
                    }
                }
            }
            else
            {
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }
            return strReason;
        }


        /// <summary>
        /// Video Rename
        /// </summary>
        private static string GetTitleRenameReason(DeviceService ds, Object e)
        {
            // Takes the same TitleUpdateResponse args as GetTitleModityReason but uses the
            // E_VID_02_06 key family. The ERRORSOURCE the caller passes, not the response, decides
            // which set of texts the user sees. Codes 820 and 873 to 876 map to keys _01 to _05 in
            // that order. Every other nonzero code gets _06, which carries no number.
            string strReason = null;

            if (null!=e && e is AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.TitleUpdateResponse>)
            {
                var ag = e as AsyncEventWithDataArgs<Obrinix.Common.Setting.WebApi.TitleUpdateResponse>;

                if (null != ag.Error)
                {
                    bool isOperationOfBdrVideo = (null != ag.AppData) && ag.AppData is string && (ag.AppData as string) == "BDR";

                    strReason = GetCommonReason(ds, ag.Error, isOperationOfBdrVideo);
                }
                else
                {
                    switch (ag.Data.errorcode)
                    {
                        case 0:
                            break;
                        case 820:
                            {
                                strReason = (string)GetString.GetResourceFromResourceDictionary("E_VID_02_06_01");
                            }
                            break;                        
                        case 873:
                            {
                                strReason = (string)GetString.GetResourceFromResourceDictionary("E_VID_02_06_02");
                            }
                            break;
                        case 874:
                            {
                                strReason = (string)GetString.GetResourceFromResourceDictionary("E_VID_02_06_03");
                            }
                            break;
                        case 875:
                            {
                                strReason = (string)GetString.GetResourceFromResourceDictionary("E_VID_02_06_04");
                            }
                            break;
                        case 876:
                            {
                                strReason = (string)GetString.GetResourceFromResourceDictionary("E_VID_02_06_05");
                            }
                            break;
                        default:
                            {
                                strReason = (string)GetString.GetResourceFromResourceDictionary("E_VID_02_06_06");
                            }
                            break;
                    }
                }
            }
            else
            {
                strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
            }

            return strReason;
        }

        /// <summary>
        /// The args are matched as AsyncEventWithDataArgs&lt;Object&gt;, and Data is then cast with
        /// as to HDDListGetResponse, so Data must hold that response when Error is null. The 3xx
        /// codes use the same keys as the failed-list delete parser. 999 is the only code shown by
        /// number, and any other nonzero code gives VID_ERR_003.
        /// </summary>
        private static string GetHddlistErrorReason(DeviceService ds, Object e)
        {
            string strReason = null;

            if (null != e && e is AsyncEventWithDataArgs<Object>)
            {
                AsyncEventWithDataArgs<Object> ag = e as AsyncEventWithDataArgs<Object>;

                if (null != ag.Error)
                {
                    strReason = GetCommonReason(ds, ag.Error);
                }
                else
                {
                    int eID = (ag.Data as HDDListGetResponse).errorcode;

                    switch (eID)
                    {
                        case 0:
                        break;
                        case 301:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_006") as string;
                        }
                        break;
                        case 302:
                        case 304:
                        case 309:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_004") as string;
                        }
                        break;
                        case 303:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_005") as string;
                        }
                        break;
                        case 999:
                        {
                            strReason = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_025"), eID);
                        }
                        break;                        
                        default:
                        {
                            strReason = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                        }
                        break;
                    }
                }
            }
            else
            {
                // Reached for null e or for args not typed as AsyncEventWithDataArgs<Object>.
                strReason = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_003");
            }

            return strReason;
        }
        #endregion
    }
}
