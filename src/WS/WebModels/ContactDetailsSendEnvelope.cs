/*
 * Maps an XML root element named Envelope that holds one Body element.
 */
using System.Xml.Serialization;

namespace _cyneVo.WS.WebModels
{
    [System.Xml.Serialization.XmlRootAttribute("Envelope")]
    public class ContactDetailsSendEnvelope : Mdl
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Body")]
        public BodySend Body { get; set; } = new BodySend();
    }
}
