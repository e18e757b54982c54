namespace Obrinix.Data.Explorer
{
    /// <summary>
    /// One &lt;programClass&gt; entry of a PastRankingResponse. Nothing reads its fields.
    /// </summary>
    public class PastRanking
    {
    }
}
