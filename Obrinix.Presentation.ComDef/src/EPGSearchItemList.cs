using System.Collections.Generic;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 検索結果のリスト
    /// </summary>
    public class EPGSearchItemList : List<EPGSearchItem>
    {
    }
}
