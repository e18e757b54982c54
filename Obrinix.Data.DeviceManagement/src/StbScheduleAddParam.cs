/*
 * Collects the query values for one reservation-add call, converting the caller's inputs into the
 * API's numeric forms in the constructor; StbAccess.ScheduleAdd reads the public fields.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    public class StbScheduleAddParam
    {
        public string token;
        public int platform_type;
        public int service_id;
        public int program_id;
        public string title;
        public long start_time;
        public int duration;
        public int loop_type_num;
        public int age_req;

        // eventChanelに合わせて日時確定する引数　<- ParameterParser.ParseStbRecRegInfo(..)
        // timeScheduleに合わせて日時確定する引数　<- ParameterParser.ParseStbRecRegInfo(..)
        public StbScheduleAddParam(string token, BroadcastingType bct, int service_id, int program_id, string title, DateTime startDt, int duration, string conditionId, int parentalRate)
        {
            this.token = token;
            this.platform_type = StbAccess.BroadcastingTypeToPlatformType(bct);
            this.service_id = service_id;
            this.program_id = program_id;
            this.title = title;
            this.duration = duration;
            // loop_type_num must be set before start_time, which depends on it. Both conversion
            // calls throw NotSupportedException for unknown inputs.
            this.loop_type_num = StbAccess.ConditionIdToLoopTypeNum(conditionId);
            // Loop type 0 sends the value OBRINIXUtil.DateTimeToUnixTime gives for startDt.
            // Repeating types send only the seconds since midnight, so 21:30:15 gives 77415.
            this.start_time = this.loop_type_num == 0 ? OBRINIXUtil.DateTimeToUnixTime(startDt) : (startDt.Hour * 3600) + (startDt.Minute * 60) + startDt.Second;
            // A rating of 0 stays 0 and any other rating is lowered by 3, so 7 gives 4.
            this.age_req = parentalRate == 0 ? 0 : (parentalRate - 3);
        }
    }
}
