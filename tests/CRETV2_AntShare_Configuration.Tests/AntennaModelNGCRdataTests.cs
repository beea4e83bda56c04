/*
 * Checks how AntennaModelNGCRdata reads .ngcr2 files and looks up bands. One test reads a sample
 * model kept in the source tree. The others write small temp files, with a [header] section giving
 * the number of bands and [bandN] sections of key = value lines, then check which inputs give null
 * lists, null fields or empty strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using AnnotateDataServices;
using Xunit;

namespace CRETV2_AntShare_Configuration.Tests
{
    public class AntennaModelNGCRdataTests
    {
        private static string SampleNgcr2([CallerFilePath] string thisFile = "")
        {
            // CallerFilePath supplies this source file's path at compile time, so the sample is
            // found two folders up in the source tree whatever the working directory of the test
            // run.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "../../src/CRETV2_AntShare_Configuration/AntennaShareConfig/SAMPLE-ANT-3B.ngcr2"));
        }

        private static string WriteNgcr2(string text)
        {
            // A random name keeps each call's file apart from every other.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ngcr2");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void SampleModelReadsEveryBandAndTheModelName()
        {
            List<AntennaModelNGCRdata> bands = AntennaModelNGCRdata.LoadNGCR2DataFromFile(SampleNgcr2());

            Assert.Equal(new[] { "Y1", "R1", "R2" }, bands.Select(b => b.port_array_id));
            Assert.Equal(new[] { "A", "B", "C" }, bands.Select(b => b.port_drive_rod_id));
            Assert.Equal(new[] { "[698-960]", "[1695-2690]", "[1695-2690]" }, bands.Select(b => b.port_freq_band_info));
            Assert.Equal(new byte[] { 1, 2, 3 }, bands.Select(b => b.port_band_no));
            Assert.Equal("SAMPLE-ANT-3B", AntennaModelNGCRdata.LoadNGCR2AntennaModelNameFromFile(SampleNgcr2()));
        }

        [Fact]
        public void NoPathOrNoBandsGiveNullAndAHalfRangeIsNone()
        {
            Assert.Null(AntennaModelNGCRdata.LoadNGCR2DataFromFile(string.Empty));
            // An empty path and a file declaring zero bands both give null, not an empty list.
            Assert.Null(AntennaModelNGCRdata.LoadNGCR2DataFromFile(WriteNgcr2("[header]\nmodel = M\nnumber of bands = 0\n")));

            // Band 1 has only a low frequency and band 2 only a high one, so neither gets band
            // info. Band 2 also lacks an array id and keeps a null one.
            List<AntennaModelNGCRdata> bands = AntennaModelNGCRdata.LoadNGCR2DataFromFile(
                WriteNgcr2("[header]\nnumber of bands = 2\n[band1]\narray id = Y1\nlow freq = 698\n[band2]\nhigh freq = 960\n"));
            Assert.Equal(2, bands.Count);
            Assert.Null(bands[0].port_freq_band_info);
            Assert.Null(bands[1].port_freq_band_info);
            Assert.Null(bands[1].port_array_id);
        }

        [Fact]
        public void DriveRodAndArrayIdLookups()
        {
            List<AntennaModelNGCRdata> bands = AntennaModelNGCRdata.LoadNGCR2DataFromFile(SampleNgcr2());
            string bandInfo;

            Assert.Equal("B", AntennaModelNGCRdata.GetDriveRodIDForArrayID(bands, "R1"));
            Assert.Equal(string.Empty, AntennaModelNGCRdata.GetDriveRodIDForArrayID(bands, "X9"));
            Assert.Equal(string.Empty, AntennaModelNGCRdata.GetDriveRodIDForArrayID(null, "R1"));

            Assert.Equal("R2", AntennaModelNGCRdata.GetDArrayIDforDriveRodID(bands, "C"));
            Assert.Equal(string.Empty, AntennaModelNGCRdata.GetDArrayIDforDriveRodID(bands, "Z"));
            Assert.Equal(string.Empty, AntennaModelNGCRdata.GetDArrayIDforDriveRodID(null, "C"));

            // The out overload also yields a band label, RET3 for drive rod C in the sample, and
            // sets it to empty when nothing matches or the list is null.
            Assert.Equal("R2", AntennaModelNGCRdata.GetDArrayIDforDriveRodID(bands, "C", out bandInfo));
            Assert.Equal("RET3", bandInfo);
            Assert.Equal(string.Empty, AntennaModelNGCRdata.GetDArrayIDforDriveRodID(bands, "Z", out bandInfo));
            Assert.Equal(string.Empty, bandInfo);
            Assert.Equal(string.Empty, AntennaModelNGCRdata.GetDArrayIDforDriveRodID(null, "C", out bandInfo));
            Assert.Equal(string.Empty, bandInfo);
        }
    }
}
