/*
 * Reply to an XtMailing request, read from an XTMAILING_RESPONSE element. Here CAMPAIGN_ID binds
 * to an int, although the request sends it as a string.
 */
using System.Xml.Serialization;

namespace _cyneVo.WS.WebModels
{
    [XmlRoot(ElementName = "XTMAILING_RESPONSE")]
    public class XtMailingResponse : Mdl
    {
        [XmlElement(ElementName = "CAMPAIGN_ID")]
        public int CampaignId { get; set; }

        [XmlElement(ElementName = "TRANSACTION_ID")]
        public string TransactionId { get; set; }

        [XmlElement(ElementName = "RECIPIENTS_RECEIVED")]
        public int RecipientsReceived { get; set; }

        [XmlElement(ElementName = "EMAILS_SENT")]
        public int EmailsSent { get; set; }

        /// <summary>
        /// Counters and codes are ints, so an element with non-numeric text fails the whole
        /// deserialization.
        /// </summary>
        [XmlElement(ElementName = "NUMBER_ERRORS")]
        public int NumberErrors { get; set; }

        [XmlElement(ElementName = "STATUS")]
        public int Status { get; set; }

        [XmlElement(ElementName = "ERROR_CODE")]
        public int ErrorCode { get; set; }

        [XmlElement(ElementName = "ERROR_STRING")]
        public object ErrorString { get; set; }

        /// <summary>
        /// A single RecipientDetail, matching the one Recipient that the request carries.
        /// </summary>
        [XmlElement(ElementName = "RECIPIENT_DETAIL")]
        public RecipientDetail RECIPIENTDETAIL { get; set; }
    }
}
