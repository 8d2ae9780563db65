/*
 * Maps one RECIPIENT_DETAIL element for XML serialization. SEND_STATUS and ERROR_CODE bind to
 * ints, so non-numeric text makes deserialization fail.
 */
using System.Xml.Serialization;

namespace _cyneVo.WS.WebModels
{
    [XmlRoot(ElementName = "RECIPIENT_DETAIL")]
    public class RecipientDetail
    {
        [XmlElement(ElementName = "EMAIL")]
        public string Email { get; set; }
        [XmlElement(ElementName = "SEND_STATUS")]
        public int SenStatus { get; set; }
        [XmlElement(ElementName = "ERROR_CODE")]
        public int ErrorCode { get; set; }
        [XmlElement(ElementName = "ERROR_STRING")]
        public object ErrorString { get; set; }
    }
}
