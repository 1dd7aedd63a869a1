using System;
using System.IO;
using System.Text;
using Calculation.Controls.Service;
using Calculation.Interfaces;
using Calculation.Service;
using Ionic.Zip;
using Service;
using Xunit;

namespace Controls.Service.Tests
{
    public class ZipTests
    {
        [Fact]
        public void ZipFolder_PacksFilesThatUnpackUnchanged()
        {
            string source = Path.Combine(Path.GetTempPath(), "zip-src-" + Guid.NewGuid().ToString("N"));
            string target = Path.Combine(Path.GetTempPath(), "zip-out-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(source, "docs"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "первый");
            File.WriteAllText(Path.Combine(source, "docs", "b.txt"), "второй");
            string archive = source + ".zip";

            new ZipHelperImplementor().ZipFolder(source, archive);
            using (ZipFile zip = ZipFile.Read(archive))
                zip.ExtractAll(target);

            Assert.Equal("первый", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("второй", File.ReadAllText(Path.Combine(target, "docs", "b.txt")));
        }

        [Fact]
        public void DataFile_WrittenPacked_ReadsBack()
        {
            ServiceProvider.AddService<IZipHelper>(new ZipHelperImplementor());
            byte[] content = Encoding.UTF8.GetBytes(new string('x', 4000) + "конец");

            DataFile written = new DataFile(new IxsafenStream(content), true, "file", "report.txt");
            IxsafenStream sent = new IxsafenStream(written.DataStream.ToArray());
            DataFile read = new DataFile(sent);

            Assert.True(read.Packed);
            Assert.True(read.PackedStreamSize < read.StreamSize);
            Assert.Equal("report.txt", read.FileName);
            Assert.Equal(content, read.MemoryStream.ToArray());
        }
    }
}
