using System.Collections.Generic;
using System.Windows;

namespace Obrinix.Presentation.ComDef {
    /// <summary>
    /// Singleton queue of move commands, where only the oldest pending command is used.
    /// </summary>
    public class ObrinixMoveEventMgr
    {
        #region Private Fields
        private Queue<ObrinixMoveCommand> _MoveCommandList;
        private static ObrinixMoveEventMgr _EventInstanceMgr;
        #endregion

        #region Constructor
        /// <summary>
        /// Setup Singleton for EventInstanceMgr & Queue For Command for Move Opration
        /// </summary>
        private ObrinixMoveEventMgr()
        {
            this._MoveCommandList = new Queue<ObrinixMoveCommand>();
        }
        #endregion
        #region Get And Add Command
        /// <summary>
        /// Add Move Event From ObrinixPopupManager
        /// </summary>
        /// <param name="command"></param>
        public void AddMoveCommandIntoCommandList(ObrinixMoveCommand command)
        {
            if (null != command)
            {
                this._MoveCommandList.Enqueue(command);
            }
        }
        /// <summary>
        /// Used When Auto Move Window  or mannual Move Window Completed
        /// </summary>
        public ObrinixMoveCommand GetMoveCommandFromCommandList()
        {
            ObrinixMoveCommand retCommand = null;
            if (0 < (this._MoveCommandList.Count))
            {
                // Takes the oldest command and drops the rest, so commands queued during one move
                // are discarded.
                retCommand = this._MoveCommandList.Dequeue();
                this._MoveCommandList.Clear();
            }
            return retCommand;
        }
        #endregion
        #region Get Instance
        /// <summary>
        /// Get Singleton EventInstanceMgr Object
        /// </summary>
        /// <returns></returns>
        public static ObrinixMoveEventMgr GetInstance()
        {
            if (null == _EventInstanceMgr)
            {
                _EventInstanceMgr = new ObrinixMoveEventMgr();
            }
            return _EventInstanceMgr;
        }
        #endregion
    }

}
