/*
 * Calls a cloud service's recording-reservation web API for a set-top box and converts values
 * between the application's forms and the API's. Each public request method builds a GET URL from
 * a format string and the base address, logs it, and sends it through httpJsonGetRequest. That
 * helper returns a response object even when the request fails, with the error stored on it.
 * ToErrorCode then reduces any such response to one integer code. The token from login is put into
 * the query strings of the list, add, cancel and link-check calls.
 */
using System;
using System.Linq;
using System.Net;
using System.Web;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    public class StbAccess
    {
        #region const string
        // The cloud host comes from the CloudServiceHost setting (this machine by default).
        private static readonly string urlBase = "https://" + RegistryUtility.ReadValueString(RegistryUtility.CloudServiceHost, "127.0.0.1:64260") + "/ap";
        /// <summary>
        /// Values are inserted into these query strings unencoded, except the add title, so they
        /// must already be URL-safe.
        /// </summary>
        private const string urlFmtLogin  = @"{0}/pctvplus/user/login?bban={1}&e_code={2}&mac_addr={3}";
        private const string urlFmtCheckLink = @"{0}/pctvplus/remote/check?token={1}";

        private const string urlFmtList   = @"{0}/pctvplus/reserve/list?token={1}";
        private const string urlFmtDel    = @"{0}/pctvplus/reserve/cancel?token={1}&resv_id={2}";

        /// <summary>
        /// EventChannel録画タイプ
        /// </summary>
        private const string urlFmtAdd    = @"{0}/pctvplus/reserve/add?token={1}&platform_type={2}&service_id={3}&program_id={4:x}&start_time={5}&duration={6}&loop_type_num={7}&age_req={8}&title={9}";

        /// <summary>
        /// 時刻指定録画タイプ
        /// </summary>
        private const string urlFmtAddTimeSchedule = @"{0}/pctvplus/reserve/add?token={1}&platform_type={2}&service_id={3}&start_time={4}&duration={5}&loop_type_num={6}&age_req={7}&title={8}";

        /// <summary>
        /// Position in this table is the API's loop_type_num: "1" is 0, "w1" to "w7" are 1 to 7,
        /// "w15" and "w16" are 8 and 9, and "d" is 10. Both conversion methods below rely on this
        /// order.
        /// </summary>
        private static string[] ConditionIdConvertTbl = new string[]{ 
            "1",
            "w1", "w2", "w3", "w4", "w5", "w6", "w7", "w15", "w16",
            "d"
        };

        #endregion

        /// <summary>
        /// ログイン
        /// </summary>
        /// <param name="deviceName">接続先のSTB Device.Name</param>
        /// <param name="bban">携帯IMSI</param>
        /// <param name="e_code">携帯Password</param>
        /// <param name="mac_addr">MACアドレス</param>
        public static StbScheduleLoginResponse ScheduleLogin(string deviceName, string bban, string e_code, string mac_addr)
        {
            // The logged argument list and the logged URL both replace e_code with "***"; the real
            // value goes only into the request URL.
            using (MethodInOut pf = new MethodInOut("[StbAccess] ScheduleLogin({0}, {1}, {2}, {3})", deviceName, bban, "***", mac_addr))
            {
                // URL
                string url = string.Format(urlFmtLogin, urlBase, bban, e_code, mac_addr);

                // HttpGetリクエスト開始
                pf.Info(string.Format(urlFmtLogin, urlBase, bban, "***", mac_addr));
                // Request failures do not throw here; they come back in res.exception for
                // ToErrorCode to classify.
                var res = httpJsonGetRequest<StbScheduleLoginResponse>(url);
                pf.Result("");
                return res; //  System.Net.WebException
            }
        }

        
        public static StbScheduleResponseBase ScheduleCheckLink(string deviceName, string token)
        {
            using (MethodInOut pf = new MethodInOut("[StbAccess] ScheduleCheckLink({0}, {1})", deviceName, token))
            {
                // URL
                string url = string.Format(urlFmtCheckLink, urlBase, token);

                // HttpGetリクエスト開始
                pf.Info(url);
                var res = httpJsonGetRequest<StbScheduleResponseBase>(url);
                pf.Result("");
                return res; // System.Net.WebException
            }
        }

        /// <summary>
        /// 録画一覧を取得
        /// </summary>
        /// <param name="deviceName">接続先のSTB Device.Name</param>
        /// <param name="token">ログインの際に取得したToken</param>
        public static StbScheduleGetListResponse ScheduleGetList(string deviceName, string token)
        {
            using (MethodInOut pf = new MethodInOut("[StbAccess] ScheduleGetList({0}, {1})", deviceName, token))
            {
                // URL
                string url = string.Format(urlFmtList, urlBase, token);

                // HttpGetリクエスト開始
                pf.Info(url);
                var res = httpJsonGetRequest<StbScheduleGetListResponse>(url);
                pf.Result("");
                return res; // System.Net.WebException
            }
        }

        /// <summary>
        /// 録画予約を追加
        /// </summary>
        /// <param name="deviceName">接続先のSTB Device.Name</param>
        /// <param name="param">予約録画Webメソッド用のパラメータクラスインスタンス</param>
        public static StbScheduleResponseBase ScheduleAdd(string deviceName, StbScheduleAddParam param)
        {
            // loop_type_num 0 selects the program-based format, which includes program_id in
            // lowercase hex (4660 becomes 1234). Any other value selects the time-based format,
            // which omits program_id. Only the title is URL-encoded.
            using (MethodInOut pf = new MethodInOut("[StbAccess] ScheduleAdd({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})", deviceName, param.token, param.platform_type, param.service_id, param.program_id, param.title, param.start_time, param.duration, param.loop_type_num, param.age_req))
            {
                // URL
                string url = param.loop_type_num == 0
                    ? string.Format(urlFmtAdd, urlBase, param.token, param.platform_type, param.service_id, param.program_id, param.start_time, param.duration, param.loop_type_num, param.age_req, HttpUtility.UrlEncode(param.title))
                    : string.Format(urlFmtAddTimeSchedule, urlBase, param.token, param.platform_type, param.service_id, param.start_time, param.duration, param.loop_type_num, param.age_req, HttpUtility.UrlEncode(param.title));

                // HttpGetリクエスト開始
                pf.Info(url);
                var res = httpJsonGetRequest<StbScheduleResponseBase>(url);
                pf.Result("");
                return res; // System.Net.WebException
            }
        }

        /// <summary>
        /// 録画予約を取り消し
        /// </summary>
        /// <param name="deviceName">接続先のSTB Device.Name</param>
        /// <param name="token">ログインの際に取得したToken</param>
        /// <param name="resv_id">取り消しを行う予約ID</param>
        public static StbScheduleResponseBase ScheduleDel(string deviceName, string token, string resv_id)
        {
            using (MethodInOut pf = new MethodInOut("[StbAccess] ScheduleDel({0}, {1}, {2})", deviceName, token, resv_id))
            {
                // URL
                string url = string.Format(urlFmtDel, urlBase, token, resv_id);

                // HttpGetリクエスト開始
                pf.Info(url);
                var res = httpJsonGetRequest<StbScheduleResponseBase>(url);
                pf.Result("");
                return res; // System.Net.WebException
            }
        }

        /// <summary>
        /// Returns the table index of conditionId; for example, "w3" gives 3 and "d" gives 10. An
        /// unknown or null id throws NotSupportedException rather than falling back to 0.
        /// </summary>
        public static int ConditionIdToLoopTypeNum(string conditionId)
        {
            int loopTypeNum = 0;
            if (ConditionIdConvertTbl.Contains<string>(conditionId))
            {
                for (int i = 0; i < ConditionIdConvertTbl.Length; i++)
                {
                    if (ConditionIdConvertTbl[i] == conditionId) { loopTypeNum = i; break; }
                }
            }
            else
            {
                throw new NotSupportedException(string.Format("conditionId={0}", conditionId));
            }
            
            return loopTypeNum;
        }

        /// <summary>
        /// Reverses ConditionIdToLoopTypeNum, so 10 gives "d". A negative or too-large index raises
        /// an index error, which is replaced with NotSupportedException.
        /// </summary>
        public static string LoopTypeNumToConditionId(int loop_type_num)
        {
            try
            {
                return ConditionIdConvertTbl[loop_type_num];
            }
            catch(Exception)
            {
                throw new NotSupportedException(string.Format("loop_type_num={0}", loop_type_num));
            }
        }

        /// <summary>
        /// BS, CS and CATV map to platform types 1, 2 and 3, and any other value throws
        /// NotSupportedException. PlatformTypeToBroadcastingType reverses this mapping.
        /// </summary>
        public static int BroadcastingTypeToPlatformType(BroadcastingType bct)
        {
            switch (bct)
            {
                case BroadcastingType.BS: return 1;
                case BroadcastingType.CS: return 2;
                case BroadcastingType.CATV: return 3;
            }
            throw new NotSupportedException(string.Format("bct={0}", bct));
        }

        public static BroadcastingType PlatformTypeToBroadcastingType(int platform_type)
        {
            switch (platform_type)
            {
                case 1: return BroadcastingType.BS;
                case 2: return BroadcastingType.CS;
                case 3: return BroadcastingType.CATV;
            }
            throw new NotSupportedException(string.Format("platform_type={0}", platform_type));
        }

        /// <summary>
        /// STB Httpレスポンスからエラーコードを決定する
        /// </summary>
        /// <param name="stbResponse">http通信結果（STB録画予約Webメソッドのレスポンス）</param>
        public static int ToErrorCode(StbScheduleResponseBase stbResponse)
        {
            // -1 results for a null response, for an NG response whose errorno is 0, and for any
            // other status that carries no WebException.
            int errorCode = -1;

            if (stbResponse != null)
            {
                // Status OK gives 0.
                if (stbResponse.status == "OK") errorCode = 0;
                else if (stbResponse.status == "NG")
                {
                    // Status NG gives the parsed errorno, so "12" gives 12; a non-numeric errorno
                    // makes int.Parse throw out of this method.
                    int responseCode = int.Parse(stbResponse.errorno);
                    if (0 != responseCode)
                        errorCode = responseCode;
                }
                else if (stbResponse.exception is WebException webE)
                {
                    // Any WebException gives -2, except an HTTP protocol error with status 400,
                    // 403 or 500, which gives -3. Other HTTP statuses, and protocol errors without
                    // a response, stay at -2.
                    errorCode = -2; // STBイベント予約Webメソッドの管理している以外のエラーが発生
                    if (webE.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse res = ((HttpWebResponse)webE.Response);
                        if (res != null)
                        {
                            switch (res.StatusCode)
                            {
                                case HttpStatusCode.BadRequest:
                                case HttpStatusCode.Forbidden:
                                case HttpStatusCode.InternalServerError:
                                    errorCode = -3; // STBが通信不可
                                    break;
                            }
                        }
                    }
                }
            }

            LogUtil.WriteInfo(string.Format("[StbAccess] ToErrorCode() - errorcode={0}", errorCode));

            return errorCode;
        }

        /// <summary>
        /// Returns what OBRINIXUtil.HttpJsonGetRequest returns. If that call throws, it returns a
        /// new T whose exception field holds the error, so such failures never propagate to the
        /// public methods.
        /// </summary>
        private static T httpJsonGetRequest<T>(string url, int timeoutMilliseconds = 5000) where T : StbScheduleResponseBase, new()
        {
            T result = default(T);
            try
            {
                result = OBRINIXUtil.HttpJsonGetRequest<T>(url, 5000);
            }
            catch (Exception e)
            {
                result = new T();
                result.exception = e;
            }
            return result;
        }
    }
}
