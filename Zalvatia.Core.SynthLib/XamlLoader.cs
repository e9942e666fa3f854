/*
 * Builds the object by streaming nodes from XamlXmlReader into XamlObjectWriter and checking each
 * object's type before it is written, so a refused type throws before any instance of it is
 * constructed.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xaml;
using System.Xml;

namespace Zalvatia.Core.SynthLib
{
    /// <summary>
    /// Loads a project file, creating only the types that the caller allows, and reads its
    /// numbers with a decimal point whatever the machine's locale
    /// </summary>
    internal static class XamlLoader
    {
        public static object Load(string fileName, Func<Type, bool> isAllowed)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (var xml = XmlReader.Create(fileName))
                {
                    var reader = new XamlXmlReader(xml);
                    var writer = new XamlObjectWriter(reader.SchemaContext);
                    while (reader.Read())
                    {
                        // An element whose type the schema context cannot resolve has no
                        // underlying type and is refused as well.
                        if (reader.NodeType == XamlNodeType.StartObject && (reader.Type.UnderlyingType == null || !isAllowed(reader.Type.UnderlyingType)))
                        {
                            throw new XamlObjectWriterException(string.Format("'{0}' may not be created from {1}", reader.Type, fileName));
                        }
                        writer.WriteNode(reader);
                    }
                    // Result is the root object of the file.
                    return writer.Result;
                }
            }
            finally
            {
                // Runs on success and on throw, so the caller's thread keeps its own culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
