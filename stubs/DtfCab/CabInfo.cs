// Stand-in for Microsoft.Deployment.Compression.Cab.CabInfo (WiX deployment tools), which works through Windows' cabinet.dll.
// This one reads and writes the cabinet format itself (MS-CAB): one folder, data blocks stored without compression.
// Cabinets compressed with MSZIP, Quantum or LZX are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Deployment.Compression.Cab
{
    public class CabInfo : ArchiveInfo
    {
        const int BlockSize = 32768;

        public CabInfo(string path) : base(path)
        {
        }

        public override void Unpack(string destDirectory)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(FullName)))
            {
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "MSCF")
                    throw new InvalidDataException("Не является файлом CAB: " + FullName);
                r.ReadUInt32();
                r.ReadUInt32();
                r.ReadUInt32();
                uint coffFiles = r.ReadUInt32();
                r.ReadUInt32();
                r.ReadUInt16();
                int cFolders = r.ReadUInt16();
                int cFiles = r.ReadUInt16();
                int flags = r.ReadUInt16();
                r.ReadUInt32();
                if (flags != 0)
                    throw new NotSupportedException("Многотомные CAB и CAB с резервом не поддерживаются");
                // Each folder's data blocks are joined into one stream that the files index into.
                byte[][] folders = new byte[cFolders][];
                long[] starts = new long[cFolders];
                int[] blocks = new int[cFolders];
                for (int i = 0; i < cFolders; i++)
                {
                    starts[i] = r.ReadUInt32();
                    blocks[i] = r.ReadUInt16();
                    if (r.ReadUInt16() != 0)
                        throw new NotSupportedException("Сжатые CAB не поддерживаются");
                }
                for (int i = 0; i < cFolders; i++)
                {
                    r.BaseStream.Seek(starts[i], SeekOrigin.Begin);
                    MemoryStream data = new MemoryStream();
                    for (int b = 0; b < blocks[i]; b++)
                    {
                        r.ReadUInt32();
                        int cbData = r.ReadUInt16();
                        r.ReadUInt16();
                        data.Write(r.ReadBytes(cbData), 0, cbData);
                    }
                    folders[i] = data.ToArray();
                }
                r.BaseStream.Seek(coffFiles, SeekOrigin.Begin);
                for (int i = 0; i < cFiles; i++)
                {
                    int size = (int)r.ReadUInt32();
                    int offset = (int)r.ReadUInt32();
                    int folder = r.ReadUInt16();
                    r.ReadUInt32();
                    int attribs = r.ReadUInt16();
                    List<byte> name = new List<byte>();
                    for (byte c = r.ReadByte(); c != 0; c = r.ReadByte())
                        name.Add(c);
                    Encoding enc = (attribs & 0x80) != 0 ? Encoding.UTF8 : Encoding.GetEncoding(28591);
                    string relative = enc.GetString(name.ToArray()).Replace('\\', Path.DirectorySeparatorChar);
                    string dest = Path.Combine(destDirectory, relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    using (FileStream fs = File.Create(dest))
                        fs.Write(folders[folder], offset, size);
                }
            }
        }

        public override void Pack(string sourceDirectory)
        {
            string[] files = Directory.GetFiles(sourceDirectory);
            List<byte[]> names = new List<byte[]>();
            long total = 0;
            foreach (string f in files)
            {
                names.Add(Encoding.UTF8.GetBytes(Path.GetFileName(f) + "\0"));
                total += new FileInfo(f).Length;
            }
            int blockCount = (int)((total + BlockSize - 1) / BlockSize);
            if (files.Length > ushort.MaxValue || blockCount > ushort.MaxValue)
                throw new NotSupportedException("Слишком много данных для одного CAB");
            long coffFiles = 36 + 8;
            long coffData = coffFiles;
            foreach (byte[] n in names)
                coffData += 16 + n.Length;
            long cbCabinet = coffData + blockCount * 8L + total;

            using (BinaryWriter w = new BinaryWriter(File.Create(FullName)))
            {
                w.Write(Encoding.ASCII.GetBytes("MSCF"));
                w.Write(0u);
                w.Write((uint)cbCabinet);
                w.Write(0u);
                w.Write((uint)coffFiles);
                w.Write(0u);
                w.Write((byte)3);
                w.Write((byte)1);
                w.Write((ushort)1);
                w.Write((ushort)files.Length);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((uint)coffData);
                w.Write((ushort)blockCount);
                w.Write((ushort)0);
                long offset = 0;
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fi = new FileInfo(files[i]);
                    DateTime t = fi.LastWriteTime;
                    w.Write((uint)fi.Length);
                    w.Write((uint)offset);
                    w.Write((ushort)0);
                    w.Write((ushort)(((t.Year - 1980) << 9) | (t.Month << 5) | t.Day));
                    w.Write((ushort)((t.Hour << 11) | (t.Minute << 5) | (t.Second / 2)));
                    w.Write((ushort)(0x20 | 0x80));
                    w.Write(names[i]);
                    offset += fi.Length;
                }
                // The files follow one another in 32 KB blocks; a checksum of 0 means none.
                byte[] block = new byte[BlockSize];
                int filled = 0;
                foreach (string f in files)
                {
                    using (FileStream fs = File.OpenRead(f))
                    {
                        int read;
                        while ((read = fs.Read(block, filled, BlockSize - filled)) > 0)
                        {
                            filled += read;
                            if (filled == BlockSize)
                            {
                                WriteBlock(w, block, filled);
                                filled = 0;
                            }
                        }
                    }
                }
                if (filled > 0)
                    WriteBlock(w, block, filled);
            }
        }

        static void WriteBlock(BinaryWriter w, byte[] block, int count)
        {
            w.Write(0u);
            w.Write((ushort)count);
            w.Write((ushort)count);
            w.Write(block, 0, count);
        }
    }
}
