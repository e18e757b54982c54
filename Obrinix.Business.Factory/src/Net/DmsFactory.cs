/*
 * Exposes the DMS controller held by the data factory through a static property, reading it from
 * the shared getter on every access.
 */
using Obrinix.Business.Environment;
using Obrinix.Common;
using Obrinix.Common.Net;
using Obrinix.Data;
namespace Obrinix.Business.Net
{
    public class DmsFactory
    {
        /// <summary>
        /// Access the DMS controller.
        /// </summary>
        public static IDmsController DmsService
        {
            get
            {
                return DataFactoryGetter.Instance.DmsController;
            }
        }
    }
}
