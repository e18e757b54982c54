/*
 * Defines an internal parser class exposing one Parse method that takes a MemoryStream and returns
 * an object.
 */
using System.IO;
using Obrinix.Data.DescAnalyzer;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    internal class EpgPfParser
    {
        public object Parse(MemoryStream s)
        {
            return null;
        }
    }
}
