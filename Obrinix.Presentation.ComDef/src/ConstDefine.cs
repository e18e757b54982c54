namespace Obrinix.Presentation.ComDef
{
}
