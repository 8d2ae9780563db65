namespace _cyneVo.WS.WebModels
{
    /// <summary>
    /// Body of the ContactDetailsSendEnvelope.
    /// </summary>
    public class BodySend
    {
    }
}
