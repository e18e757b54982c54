/*
 * Settable item whose values, including Priority and Score, are all strings.
 */
namespace Obrinix.Common.Explorer
{
	public class PastPopularSchedule
	{
		public string Id { get; set; }
		public string Url { get; set; }
		public string Title { get; set; }
		public string Priority { get; set; }
		public string Score { get; set; }
	}
}
