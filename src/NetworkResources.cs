/*
 * Enumerations for network resource scope, resource type and display kind. Each member is given an
 * explicit integer matching the Windows network resource structure, so the numbers, not the
 * declaration order, are what count.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace _cyneVo
{
    #region network enums


    /// <summary>
    /// Scopes possíves usadas nas chamads ao NETUSE
    /// 
    /// Ver https://docs.microsoft.com/en-us/windows/win32/api/winnetwk/ns-winnetwk-netresourcea
    /// https://docs.microsoft.com/en-us/dotnet/api/system.net.networkinformation?redirectedfrom=MSDN&view=netcore-3.1
    /// </summary>
    public enum ResourceScope
    {
        Connected = 1,
        GlobalNetwork = 2,
        Remembered = 3,
        Recent = 4,
        Context = 5
    };

    public enum ResourceType
    {
        Any = 0,
        Disk = 1,
        Print = 2,
        /// <summary>
        /// Values jump from 2 to 8; nothing is defined in between.
        /// </summary>
        Reserved = 8,
    }
    /// <summary>
    /// ver https://docs.microsoft.com/en-us/windows/win32/api/winnetwk/ns-winnetwk-netresourcea
    /// </summary>
    public enum ResourceDisplaytype
    {
        /// <summary>
        /// The hex values run in steps of one from 0x0 to 0x0b.
        /// </summary>
        Generic = 0x0,
        Domain = 0x01,
        Server = 0x02,
        Share = 0x03,
        File = 0x04,
        Group = 0x05,
        Network = 0x06,
        Root = 0x07,
        Shareadmin = 0x08,
        Directory = 0x09,
        Tree = 0x0a,
        Ndscontainer = 0x0b
    }

    #endregion
}
