namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// A list filter to apply: which column or filter (enPropertyID) and its value.
    /// </summary>
    public class FilterPropertyArgs
    {
        public FILTERLISTID enPropertyID { get; set; }

        public object PropertyValue { get; set; }
    }
}
