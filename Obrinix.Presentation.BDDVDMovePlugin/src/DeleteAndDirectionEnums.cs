/*
 * Small enums for delete choices, delete-confirmation results and up/down direction; aliases share
 * their targets' values.
 */
namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public enum DeleteBtn
    {
        DeleteBtn_Yes,
        DeleteBtn_No,
    }

    public enum DeleteConfirmReturn
    {
        DeleteRes_Yes,
        DeleteRes_No,    
        OK = DeleteRes_Yes,
    }

    public enum Direction
    {
        UP = 0,
        DOWN,
        None,
        Up = UP,
        Down = DOWN,
    }
}
