using System;
using System.Xml.Serialization;
using log4net.Config;
using Newtonsoft.Json;


namespace _cyneVo
{
    /// <summary>
    /// Tipo de serializer
    /// </summary>
    public enum ESerializerType
    {
        None, Xml, Json
    }

    /// <summary>
    /// Interface de classe de serializer
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// DeSerializa a partir de uma string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        T Deserialize<T>(String str)
            where T : new();

        /// <summary>
        /// Serializa um objecto
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="IsUtf8"></param>
        /// <returns></returns>
        String Serialize(object obj, bool IsUtf8 = true);
    }

    public enum ESlash
    {
        Slash = 1,
        BackSlash = 2,
        Both = 3,
    }

    public delegate void SetText(String str);
}
