/*
 * Request body serialized as an XTMAILING element, carrying campaign and transaction identifiers,
 * send flags and one nested recipient.
 */
using System.Xml.Serialization;

namespace _cyneVo.WS.WebModels
{
    [XmlRoot(ElementName = "XTMAILING")]
    public class XtMailing : Mdl
    {

        [XmlElement(ElementName = "CAMPAIGN_ID")]
        public string CampaignId { get; set; }

        [XmlElement(ElementName = "TRANSACTION_ID")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Booleans serialize as "true" or "false", and unset ones are written as false rather than
        /// left out.
        /// </summary>
        [XmlElement(ElementName = "SHOW_ALL_SEND_DETAIL")]
        public bool ShowAllSendDetail { get; set; }

        [XmlElement(ElementName = "SEND_AS_BATCH")]
        public bool SendAsBatch { get; set; }

        [XmlElement(ElementName = "NO_RETRY_ON_FAILURE")]
        public bool NoRetryOnFailure { get; set; }

        [XmlElement(ElementName = "SAVE_COLUMNS")]
        public object SaveColumns { get; set; }

        /// <summary>
        /// Serialized as a nested RECIPIENT element holding email, body type and personalizations.
        /// </summary>
        [XmlElement(ElementName = "RECIPIENT")]
        public Recipient Recipient { get; set; }
    }

}
