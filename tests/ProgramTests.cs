/*
 * Tests the console program end to end by building a temporary folder with the schema and a zip of
 * XML country files, running the assembly's entry point there and checking the printed text. Run
 * swaps the process-wide current directory and Console.Out. It restores both in finally before
 * deleting the folder, even when Main throws.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ConsoleApplication3.Tests
{
    public class ProgramTests
    {
        // Runs Main in a new folder holding the schema and a Countries.zip of the first file,
        // given by its Country elements, then Asia.xml with Japan.
        static string Run(string firstName, string firstCountries)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Countries.xsd"), Path.Combine(folder, "Countries.xsd"));
            using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "Countries.zip"), ZipArchiveMode.Create))
            {
                // Items alternate between entry name and inner Country markup, so the loop steps
                // by two and Asia.xml is always the second entry.
                string[] entries = { firstName, firstCountries, "Asia.xml", "<Country><Name>Japan</Name><Capital>Tokyo</Capital></Country>" };
                for (int i = 0; i < entries.Length; i += 2)
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                    {
                        writer.Write("<Countries xmlns=\"http://teste.local/countries\">" + entries[i + 1] + "</Countries>");
                    }
                }
            }

            // Saved so that finally can put both back.
            string previousFolder = Directory.GetCurrentDirectory();
            TextWriter previousOut = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Directory.SetCurrentDirectory(folder);
                Console.SetOut(output);
                // Passes an empty args array as the single parameter of Main.
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(previousOut);
                Directory.SetCurrentDirectory(previousFolder);
                // Runs only after the current directory has moved back, since the folder stays
                // current until then.
                Directory.Delete(folder, true);
            }
            return output.ToString();
        }

        [Fact]
        public void ListsTheCountriesOfEachFile()
        {
            string output = Run("Europe.xml", "<Country><Name>Portugal</Name><Capital>Lisbon</Capital></Country><Country><Name>Spain</Name><Capital>Madrid</Capital></Country>");

            // Contains matches substrings, so line order is not checked, but the three-space
            // indent is.
            Assert.Contains("File Europe.xml, countries read: 2", output);
            Assert.Contains("   Portugal, capital Lisbon", output);
            Assert.Contains("   Spain, capital Madrid", output);
            Assert.Contains("File Asia.xml, countries read: 1", output);
            Assert.Contains("   Japan, capital Tokyo", output);
        }

        [Fact]
        public void ReportsASchemaInvalidFileAndGoesOn()
        {
            // Without Capital the serializer alone would read it: only the schema refuses it.
            string output = Run("Bad.xml", "<Country><Name>Nowhere</Name></Country>");

            Assert.Contains("Error on file Bad.xml", output);
            // Japan still being listed shows that the program goes on to the next entry after an
            // error.
            Assert.DoesNotContain("Nowhere", output);
            Assert.Contains("   Japan, capital Tokyo", output);
        }
    }
}
