/*
 * Declares a property-only marker attribute with no members, and a response attribute that holds
 * the DataType it was built with.
 */
namespace Obrinix.Common.Setting
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }

    public class ResponseAttribute : Attribute
    {
        public ResponseAttribute(DataType responseType)
        {
            ResponseType = responseType;
        }

        public DataType ResponseType { get; set; }
    }
}
