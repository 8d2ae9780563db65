using System.Collections.Generic;
using System.Xml.Serialization;

namespace _cyneVo.WS.WebModels
{
    [XmlRoot(ElementName = "RECIPIENT")]
    public class Recipient
    {
        /// <summary>
        /// Email address of the recipient contact
        /// </summary>
        [XmlElement(ElementName = "EMAIL")]
        public string Email { get; set; }

        /// <summary>
        /// Allow this parameter to override the format defined when the transactional campaign was built.
        /// Some valid values: auto, html, text, Html etc.........
        /// </summary>
        [XmlElement(ElementName = "BODY_TYPE")]
        public string BodyType { get; set; }

        [XmlElement(ElementName = "PERSONALIZATION")]
        public List<Personalization> Personalizations { get; set; } = new List<Personalization>();
    }
}
