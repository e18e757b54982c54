using System;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Text attached to an enum member ([StringValue("...")] on PLUGINID and KeyWordEnum).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
