/*
 * Maps one PERSONALIZATION XML element to a name and value pair, read from its TAG_NAME and VALUE
 * child elements.
 */
using System.Xml.Serialization;

namespace _cyneVo.WS.WebModels
{
    [System.Xml.Serialization.XmlRootAttribute("PERSONALIZATION")]
    public class Personalization
    {
        [System.Xml.Serialization.XmlElement(ElementName = "TAG_NAME")]
        public string TagName { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "VALUE")]
        public string Value { get; set; }
    }
}
