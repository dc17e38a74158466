/*
 * Converts between JSON strings and [DataContract] objects with DataContractJsonSerializer, using
 * UTF-8 in both directions.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Pritatro.Common.Communication
{
    public class JSONHelper
    {
        /// <summary>
        /// Creates a serializer for T on each call. JSON that does not match T's contract throws
        /// SerializationException.
        /// </summary>
        public static T Parse<T>(string json)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(ms);
            }
        }

        public static string ToString(object jsonObj)
        {
            using (var ms = new MemoryStream())
            {
                // Uses the object's runtime type rather than object, so each class is written with
                // its own data members.
                var serializer = new DataContractJsonSerializer(jsonObj.GetType());
                serializer.WriteObject(ms, jsonObj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
