/*
 * Hands out the shared PC and disc move management singletons through static properties, casting
 * with as, so a type mismatch yields null.
 */
using Obrinix.Business;
using Obrinix.Business.Move;

namespace Obrinix.Business.Move
{
    public class MoveFactory
    {
        public static IPcMoveService PcMoveService
        {
            get { return PcMoveManagementService.Instance as IPcMoveService; }
        }
        public static IDiscMoveService DicsMoveService
        {
            get { return DiscMoveManagementService.Instance as IDiscMoveService; }
        }
    }
}
