using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Business.Move
{
    /// <summary>
    /// ディスクムーブサービスのうち、管理サービスだけが使う操作
    /// </summary>
    internal interface IDiscMoveServiceInternal : IDiscMoveService
    {
        /// <summary>
        /// 書き込むコンテンツを設定する
        /// </summary>
        void SetupContents(IList<Record> records);

        /// <summary>
        /// ディスクをクローズする
        /// </summary>
        bool CloseDisc();

        /// <summary>
        /// ディスクを排出する
        /// </summary>
        void EjectDisc();
    }
}
