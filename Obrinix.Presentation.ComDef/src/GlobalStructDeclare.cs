using System.Windows;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
}
