/*
 * Plain holder of two flags, tvTimerList and recContentsList, which the constructor sets together;
 * unlike the request classes beside it, it carries no Request attribute.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    public class DirectlyUpdateGenerationOfBoxStatusOfBdr
    {
        public DirectlyUpdateGenerationOfBoxStatusOfBdr(bool tvTimerList, bool recContentsList)
        {
            this.tvTimerList = tvTimerList;
            this.recContentsList = recContentsList;
        }

        public bool tvTimerList { get; set; }

        public bool recContentsList { get; set; }

    }
}
