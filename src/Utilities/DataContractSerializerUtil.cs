/*
 * Writes an object to an XML file with DataContractSerializer and reads one back into a requested
 * type. SaveXml serializes using the object's runtime type and indents the output. LoadXml expects
 * a root element named after T in the empty namespace, and returns T's default value when the file
 * does not exist. Both wrap any failure in a plain Exception that carries only the original
 * message.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Provide static methods to save an object to an XML file, and 
    /// to load an object from an XML file.
    /// </summary>
    public class DataContractSerializerUtil
    {
        public static void SaveXml( object objectToStore, string fileName )
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer( objectToStore.GetType() );

                var xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                using ( XmlWriter writer = XmlWriter.Create( fileName, xmlWriterSettings ) )
                {
                    serializer.WriteObject( writer, objectToStore );
                }
            }
            catch ( Exception e)
            {
                throw new Exception( string.Format( "Failed to serialize the {0}. Reason: {1}", objectToStore.GetType().Name, e.Message));            
            }
        }

        public static T LoadXml<T>( string fileName )
        {
            try
            {
                // The root name and empty namespace must match the file's root element, e.g.
                // <Printers> with no xmlns when T is Printers, or ReadObject fails and the failure
                // is rethrown below.
                DataContractSerializer serializer = new DataContractSerializer( typeof( T ), typeof( T ).Name, "" );
                FileInfo info = new FileInfo(fileName);
                if (info.Exists)
                {
                    using (FileStream fs = info.OpenRead())
                    {
                        return (T)serializer.ReadObject(fs);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception( string.Format( "Failed to deserialize {0}. Reason: {1}", fileName, e.Message ) );
            }
            return default(T);
        }
    }
}
