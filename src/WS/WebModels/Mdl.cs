namespace _cyneVo.WS.WebModels
{
    /// <summary>
    /// Base class of the web models.
    /// </summary>
    public class Mdl
    {
    }
}
