/*
 * Pairs the key event being handled with a completion callback; the constructor stores both as
 * given, with no null checks.
 */
using System.Windows;
using System.Windows.Input;
namespace Obrinix.Presentation.ComDef
{
	public class CustomTabControlEventArgs
	{
		public KeyEventArgs KeyEventArgs { get; set; }

		public CustomTabControlCompletedCallBack CallBack { get; set; }

		public CustomTabControlEventArgs(KeyEventArgs e, CustomTabControlCompletedCallBack callBack)
		{
			KeyEventArgs = e;
			CallBack = callBack;
		}
	}
}
