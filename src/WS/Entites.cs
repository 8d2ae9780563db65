/*
 * Declares delegates that supply or receive a WebHeaderCollection, plus message send-status codes.
 */
using System.Net;
namespace _cyneVo.WS
{
    public delegate WebHeaderCollection DlgOnGetWebHeaderCollection();
    public delegate void DlgOnBeforeSendHeaders(object sender, WebHeaderCollection headers);
}

namespace _cyneVo
{
    public enum e_Message_SendStatus
    {
        Delivred = 0,
        AuthenticationError = 32,
        TemporarilyUnreachable = 50,

        /// <summary>
        /// None is -1, so an unset default(e_Message_SendStatus), which is 0, reads as Delivred.
        /// </summary>
        None = -1,
        NotFound = 404,
        Error = -99,
        APIKeyAccessTokenEmpty = -98,
    }
}
