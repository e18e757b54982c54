using System.Xml.Linq;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Reads one message of the comment server: &lt;chat vpos="..." ...&gt;comment&lt;/chat&gt;.
    /// </summary>
    internal static class NicoXmlSerialize
    {
        public static Chat PraseChat(string xml)
        {
            XElement element = XElement.Parse(xml);
            if (element.Name.LocalName != "chat")
            {
                return null;
            }
            Chat chat = new Chat();
            chat.vpos = (string)element.Attribute("vpos");
            chat.comment = element.Value;
            return chat;
        }
    }
}
