/*
 * Product editions with fixed codes 0 to 8; NONERELEASE is 0, so an unset field means no valid
 * product, and the later names continue from 5.
 */
using Obrinix.Common;
using System.Xml.Serialization;

namespace Obrinix.Presentation.ComDef
{
    public enum ProductType
    {
        NONERELEASE = 0x00,     //非有效产品
        EVALUATERELEASE = 0x01,//评价版
        EXPRIEDRELEASE  = 0x02,//试用版
        PRODUCTRELEASE  = 0x03,//全功能产品
        VAIORELEASE     = 0x04, //VAIO动画特制产品
        BDP_S6500 = 5,
        OBRINIX_REMOTE = 6,
        SXMD_23 = 7,
        VP = 8,
    }

}
