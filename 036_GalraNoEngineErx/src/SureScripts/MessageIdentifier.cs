using System;
using System.Xml;

namespace GalraNo.Engine.Erx.SureScripts
{
    /// <summary>
    /// Tells the type of a SureScripts message from the element its body holds.
    /// </summary>
    public class MessageIdentifier
    {
        private readonly string xml;

        public MessageIdentifier(string xml)
        {
            this.xml = xml;
        }

        /// <summary>
        /// The type named by the body's element; Unknown for any other message or text.
        /// </summary>
        public enumSureScriptsMessageType GetMessageType()
        {
            try
            {
                var document = new XmlDocument();
                document.LoadXml(xml);
                XmlElement body = document.DocumentElement["Body"];
                enumSureScriptsMessageType type;
                if (body != null && body.FirstChild != null && Enum.TryParse(body.FirstChild.LocalName, out type))
                {
                    return type;
                }
            }
            catch (XmlException)
            {
            }

            return enumSureScriptsMessageType.Unknown;
        }
    }
}
