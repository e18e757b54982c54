using System;

namespace Obrinix.Common.Move
{
	/// <summary>
	/// WritingEventデータクラスを表すクラス。
	/// </summary>
	public class WritingEventData
	{
		// <summary>
		// WritingEventデータクラスを生成する。
		/// </summary>
		public WritingEventData(WritingEvent eve, Object data = null)
		{
			// Data is untyped and null by default; readers must know what each event carries.
			WritingEve = eve;
			Data = data;
		}

		// <summary>
		// 書き込み結果イベント
		/// </summary>
		public WritingEvent WritingEve { get; private set; }

		// <summary>
		// データクラス
		/// </summary>
		public Object Data { get; private set; }
	}
}
