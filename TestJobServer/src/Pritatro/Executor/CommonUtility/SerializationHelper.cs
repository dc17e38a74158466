/*
 * Reads or writes one object of type T as DataContract XML in a file, creating a new
 * DataContractSerializer on each call.
 */
using System.IO;
using System.Runtime.Serialization;

namespace Pritatro.Executor.CommonUtility
{
    /// <summary>
    /// DataContract XML to and from files.
    /// </summary>
    public static class SerializationHelper
    {
        public static T DataContract_DeSerialize<T>(string fileName)
        {
            // The using block closes the file even when ReadObject throws.
            using (var stream = File.OpenRead(fileName))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        public static void DataContract_SerializeToFile<T>(T obj, string fileName)
        {
            // File.Create replaces any existing file of that name.
            using (var stream = File.Create(fileName))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, obj);
            }
        }
    }
}
