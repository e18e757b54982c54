/*
 * Returns true for a key event with no modifier keys held whose SystemKey is either None or the
 * same as Key, and false otherwise.
 */
using System.Windows.Input;

namespace Obrinix.Presentation.ComDef
{
    public class ObrinixKeyStateHelper
    {
        public static bool IsOnlyOneKeyResponse(KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                if (e.SystemKey == Key.None || e.SystemKey == e.Key)
                {
                    return (true);
                }
            }
            return (false);
        }
    }
}
