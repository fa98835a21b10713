/*
 * Reads each entry of Countries.zip as an XML list of countries, validated against Countries.xsd,
 * and prints each entry's country count with every name and capital. Main walks the archive's
 * entries on one stream and hands that stream to ReadXmlFromZipStream, which reads the current
 * entry's data. A failure on one entry is reported, and the loop goes on to the next.
 */
using System;
using System.IO;
using System.Xml;
using Ionic.Zip;
using System.Xml.Serialization;

namespace ConsoleApplication3
{
    /// <summary>
    /// Operate country file(s)
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            // DotNetZip reads entry names as code page 437, which .NET only has with this provider.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            using (Stream zipFileStream = System.IO.File.Open("Countries.zip", FileMode.Open))
            using (ZipInputStream zipInputStream = new ZipInputStream(zipFileStream))
            {
                ZipEntry zipEntry;
                // GetNextEntry returns null after the last entry, and otherwise positions the
                // stream at this entry's data.
                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    try
                    {
                        Countries countries = ReadXmlFromZipStream(zipInputStream);

                        Console.WriteLine("File {0}, countries read: {1}", zipEntry.FileName, countries.Items.Length);
                        foreach (Country country in countries.Items)
                        {
                            // Because IsNullable is set, a nil Country element becomes a null
                            // array slot, hence the null checks.
                            Console.WriteLine("   {0}, capital {1}", country?.Name, country?.Capital);
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine("Error on file {0}: \n{1} {2}", zipEntry.FileName, exception.GetType(), exception.Message);
                    }
                    Console.WriteLine("---------------------------------");
                }
            }
        }

        #region "classes"
        public class Countries
        {
            [System.Xml.Serialization.XmlElementAttribute("Country", IsNullable = true)]
            public Country[] Items;
        }
        public class Country
        {
            public string Name;
            public string Capital;
        }
        #endregion

        static Countries ReadXmlFromZipStream(ZipInputStream zipInputStream)
        {
            // Passing the namespace as the default makes the serializer expect the root and its
            // elements in that namespace.
            System.Xml.Serialization.XmlSerializer serializer = new XmlSerializer(typeof(Countries), "http://teste.local/countries");
            Countries countries = null;

            XmlReaderSettings settings = new XmlReaderSettings();
            // The schema is loaded by a path relative to the working directory, so a missing file
            // throws inside the try for each entry.
            settings.Schemas.Add("http://teste.local/countries", "Countries.xsd");
            settings.ValidationType = ValidationType.Schema;

            // CloseInput stays at its default of false, so disposing the reader leaves the zip
            // stream open for the next entry.
            using (XmlReader source = XmlReader.Create(zipInputStream, settings))
            {
                countries = (Countries)serializer.Deserialize(source);
                source.Close();
            }

            return countries;
        }
    }
}
