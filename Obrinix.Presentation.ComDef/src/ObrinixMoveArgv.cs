/*
 * Plain data holders. ObrinixMoveCommand describes a move between plugins: source and destination
 * ids, an event id and an untyped parameter array. ObrinixDataSourceForDeleteFailed pairs a title
 * with an error message.
 */
namespace Obrinix.Presentation.ComDef
{
	public class ObrinixMoveCommand
	{
		private object[] _Parameter;

		private EVENTID _ObrinixEventId;

		private PLUGINID _SourcePid = PLUGINID.INVALIDPLUGIN;

		private PLUGINID _DesPageId = PLUGINID.INVALIDPLUGIN;

		public PLUGINID SourcePid
		{
			get
			{
				return _SourcePid;
			}
			set
			{
				_SourcePid = value;
			}
		}

		public PLUGINID DesPageId
		{
			get
			{
				return _DesPageId;
			}
			set
			{
				_DesPageId = value;
			}
		}

		/// <summary>
		/// The array is kept by reference, so the sender and receiver share it, and later changes
		/// to its elements show up here.
		/// </summary>
		public object[] Parameter
		{
			get
			{
				return _Parameter;
			}
			set
			{
				_Parameter = value;
			}
		}

		public EVENTID ObrinixEventId
		{
			get
			{
				return _ObrinixEventId;
			}
			set
			{
				_ObrinixEventId = value;
			}
		}

		/// <summary>
		/// This is the only constructor, so both plugin ids always take the passed values instead
		/// of the INVALIDPLUGIN defaults.
		/// </summary>
		public ObrinixMoveCommand(PLUGINID srcPluginId, PLUGINID desPluginId, object[] parameter, EVENTID eventId)
		{
			_SourcePid = srcPluginId;
			_DesPageId = desPluginId;
			_Parameter = parameter;
			_ObrinixEventId = eventId;
		}
	}
	public class ObrinixDataSourceForDeleteFailed
	{
		public string Title { get; set; }

		public string ErrorMessage { get; set; }

		public ObrinixDataSourceForDeleteFailed(string title, string message)
		{
			Title = title;
			ErrorMessage = message;
		}
	}
}
