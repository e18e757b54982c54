/*
 * Keeps one shared instance that maps each HELPPAGEID to a help location. Most entries are local
 * files under the application's Help folder. EASYSETTING_DEVICE points to an external page, and
 * four entries map to empty strings. The table is filled in full the first time Instance is read,
 * and callers look pages up through HelpDic.
 */
using System.Collections.Generic;
using System.Windows.Forms;
namespace Obrinix.Presentation.ComDef
{
	public class ObrinixHelpGetter
	{
		/// <summary>
		/// Used as a full address as it stands, not joined to the local Help folder like the
		/// suffixes below.
		/// </summary>
		private const string EASYSETTING_DEVICE_PAGE = "http://www.tvhelp.example/solution/devicesetup/";

		private const string VIDEO_PLAYER_ADD = "/contents/t0500_play_program.html";

		private const string GUIDE_NORMAL_ADD = "/contents/t0310_keyword_search.html";

		private const string GUIDE_TANSAKU_ADD = "/contents/t0300_guide_search.html";

		private const string N_A = "";

		private const string HOMENETWORK_EASYSETTING_ADD = "/contents/t0100_homenetwork.html";

		private const string SETTING_EASYSETTING_ADD = "/contents/t0110_settings.html";

		private const string HDD_ADD = "/contents/t0600_export_hdd.html";

		private const string BDDVD_ADD = "/contents/t0610_export_bddvd.html";

		private const string HOME_MYSEARCH = "/contents/t0310_my_search.html";

		private const string DEVICE = "/cover/list2-9.html";

		public Dictionary<HELPPAGEID, string> HelpDic = new Dictionary<HELPPAGEID, string>();

		private static ObrinixHelpGetter _instance;

		public static ObrinixHelpGetter Instance
		{
			get
			{
				// The instance is built on first access, so all the Add calls run then.
				if (_instance == null)
				{
					_instance = new ObrinixHelpGetter();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Instance field initializers run before the constructor body, so both local paths are set
		/// by the time the table is filled.
		/// </summary>
		private string TOP_PAGE_Local = string.Concat(Application.StartupPath, "/Help/index.html");

		/// <summary>
		/// Joining with a forward slash mixes separators; a startup path of C:\App gives
		/// C:\App/Help/contents/t0500_play_program.html for VIDEO_PLAYER_HELP.
		/// </summary>
		private string BASE_PAGE_Local = string.Concat(Application.StartupPath, "/Help");

		private ObrinixHelpGetter()
		{
			// Dictionary.Add throws on a duplicate key, so listing any HELPPAGEID twice would make
			// the first Instance access fail.
			HelpDic.Add(HELPPAGEID.HOME_HELP, TOP_PAGE_Local);
			HelpDic.Add(HELPPAGEID.VIDEO_LIST_HELP, TOP_PAGE_Local);
			HelpDic.Add(HELPPAGEID.VIDEO_PLAYER_HELP, BASE_PAGE_Local + VIDEO_PLAYER_ADD);
			// A lookup for these ids succeeds but returns an empty string rather than a path.
			HelpDic.Add(HELPPAGEID.VIDEO_BDDVD_HELP, "");
			HelpDic.Add(HELPPAGEID.VIDEO_HDD_HELP, "");
			HelpDic.Add(HELPPAGEID.GUIDE_NORMAL_HELP, BASE_PAGE_Local + GUIDE_NORMAL_ADD);
			HelpDic.Add(HELPPAGEID.GUIDE_TANSAKU_HELP, BASE_PAGE_Local + GUIDE_TANSAKU_ADD);
			HelpDic.Add(HELPPAGEID.SCHEDULE_LIST_HELP, TOP_PAGE_Local);
			HelpDic.Add(HELPPAGEID.SCHEDULE_ERROR_HELP, TOP_PAGE_Local);
			HelpDic.Add(HELPPAGEID.TV_PLAYER_HELP, TOP_PAGE_Local);
			HelpDic.Add(HELPPAGEID.TV_PLAYER_CURRENTEPG_LIST, TOP_PAGE_Local);
			HelpDic.Add(HELPPAGEID.SETTING_APPLICATION_HELP, "");
			HelpDic.Add(HELPPAGEID.SETTING_TUNER_HELP, "");
			HelpDic.Add(HELPPAGEID.EASYSETTING_DEVICE, EASYSETTING_DEVICE_PAGE);
			HelpDic.Add(HELPPAGEID.EASYSETTING_HOMENETWORK, BASE_PAGE_Local + HOMENETWORK_EASYSETTING_ADD);
			HelpDic.Add(HELPPAGEID.EASYSETTING_SETTING, BASE_PAGE_Local + SETTING_EASYSETTING_ADD);
			HelpDic.Add(HELPPAGEID.HDD_HELP, BASE_PAGE_Local + HDD_ADD);
			HelpDic.Add(HELPPAGEID.BDDVD_HELP, BASE_PAGE_Local + BDDVD_ADD);
			HelpDic.Add(HELPPAGEID.HOME_MYSEARCH_HELP, BASE_PAGE_Local + HOME_MYSEARCH);
			HelpDic.Add(HELPPAGEID.DEVICE_HELP, BASE_PAGE_Local + DEVICE);
		}
	}
}
