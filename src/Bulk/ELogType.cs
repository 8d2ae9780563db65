/*
 * Two log levels numbered from 1, so default(ELogType), which is 0, matches no named member.
 */
namespace _cyneVo.Bulk
{
    public enum ELogType
    {
        Debug = 1,
        Error = 2
    }
}
