using Service;
using System;
using System.Collections.Generic;
using System.IO;

namespace Calculation.Service
{
    /// <summary>
    /// Класс предназначен для обмена бинарными объектами между службами и клиентом
    /// </summary>
    public class DataFile
    {
        private bool packed = false;
        private PackType packType=PackType.ZipHelper;
        private long streamSize;
        private long packedStreamSize;
        private string fileType = "file";
        private string fileName = "";

        /// <summary>
        /// true - данные в потоке упакованны, false - неупакованны
        /// </summary>
        public bool Packed { get => packed;
            // Setting Packed also overwrites PackType: true selects ZipHelper, false selects None.
            set
            {
                packed = value;
                if (packed)
                {
                    packType = PackType.ZipHelper;
                }
                else
                {
                    packType = PackType.None;
                }

            } }
            

        /// <summary>
        /// Тип упакованния. На данный момент возможно несколько реализаций упакованния
        /// </summary>
        public PackType PackType { get => packType; set => packType = value; }

        /// <summary>
        /// размер распакованных данных в байтах
        /// </summary>
        public long StreamSize { get => streamSize; set => streamSize = value; }

        /// <summary>
        /// размер потока упакованных данных в байтах
        /// </summary>
        public long PackedStreamSize { get => packedStreamSize; set => packedStreamSize = value; }

        /// <summary>
        /// Тип объекта в потоке. По умолчанию допускается File
        /// </summary>
        public string FileType { get => fileType; set => fileType = value; }

        /// <summary>
        /// Имя объекта в потоке. 
        /// </summary>
        public string FileName { get => fileName; set => fileName = value; }

        /// <summary>
        /// Header plus payload, built from memoryStream on first read and then cached; later
        /// changes to the properties are not reflected.
        /// </summary>
        private IxsafenStream dataStream = null;

        /// <summary>
        /// Поток, упакованный для передачи по сети
        /// </summary>
        public IxsafenStream DataStream
        {
            get
            {
                if (memoryStream != null && dataStream == null)
                {
                    dataStream = GetDataStream(memoryStream);
                }
                return dataStream;
            }
        }

        private IxsafenStream memoryStream = null;
        public IxsafenStream MemoryStream
        {
            get { return memoryStream; }
        }


        /// <summary>
        /// Указатель должен соответствовать началу потока
        /// </summary>
        /// <param name="dataStream">упакованный для передачи по сети поток</param>
        public DataFile(IxsafenStream dataStream)
        {
            // The header is read at once; a stream without the signature becomes the payload
            // itself, with the properties left at their defaults.
            this.dataStream = dataStream;
            memoryStream = GetMemoryStream(dataStream);
            
        }

        /// <summary>
        ///  Создается новый объект.
        /// </summary>
        /// <param name="memoryStream">Поток с данными. Указатель должен соответствоать началу потока</param>
        /// <param name="pack">true - упаковать данные</param>
        /// <param name="fileType">Тип объекта в потоке. По умолчанию допускается File</param>
        /// <param name="fileName">Имя объекта в потоке.</param>
        public DataFile(IxsafenStream memoryStream, bool pack, DataType fileType, string fileName="")
        {

            // Only DataType.Dobject maps to a special file type; every other value gives "file".
            string file = "file";
            switch (fileType)
            {
                case DataType.Dobject:
                    {
                        file= "dobject.dobj";
                        break;
                    }
            }

            Packed = pack;
            this.memoryStream = memoryStream;
            FileType = file;
            FileName = fileName;
        }

        /// <summary>
        /// Создается новый объект
        /// </summary>
        /// <param name="memoryStream">Поток с данными. Указатель должен соответствоать началу потока</param>
        /// <param name="pack">true - упаковать данные</param>
        /// <param name="fileType">Тип объекта в потоке. По умолчанию допускается File</param>
        /// <param name="fileName">Имя объекта в потоке.</param>
        public DataFile(IxsafenStream memoryStream, bool pack, string fileType = "file", string fileName = "")
        {                 
            Packed = pack;
            this.memoryStream = memoryStream;
            FileType = fileType;
            FileName = fileName;
        }


        /// <summary>
        /// The source is rewound, so its position on entry is ignored. StreamSize is the raw
        /// length; PackedStreamSize is the zipped length, or equal to StreamSize when not packed.
        /// </summary>
        private IxsafenStream GetDataStream(IxsafenStream stream)
        {
            IxsafenStream retStream = new IxsafenStream();
            stream.Position = 0;
            BinaryWriter bw = new BinaryWriter(retStream);
            StreamSize = stream.Length;
            PackedStreamSize = stream.Length;
            if (Packed)
            {
                using (IxsafenStream zipFile = new IxsafenStream())
                {
                    ZipHelper.ZipStream(stream, zipFile);



                    zipFile.Position = 0;
                    PackedStreamSize = zipFile.Length;
                    // The header is written only now because it contains PackedStreamSize.
                    WriteData(bw);
                    zipFile.CopyTo(retStream);
                    retStream.Position = 0;                    
                }
            }
            else
            {
                retStream.Position = 0;
                WriteData(bw);
                stream.CopyTo(retStream);
                retStream.Position = 0;
            }
            retStream.Position = 0;
            return retStream;
        }

        /// <summary>
        /// Header layout in order: 7 signature chars, int version 1, bool packed, int pack type,
        /// long raw size, long packed size, then length-prefixed file type and name.
        /// GetMemoryStream reads the same fields in the same order, so both must change together.
        /// </summary>
        private void WriteData(BinaryWriter bw)
        {
            string signature = "dimirdf";
            bw.Write(signature.ToCharArray());

            bw.Write(1);
            bw.Write(Packed);
            bw.Write((int)PackType);
            bw.Write(StreamSize);
            bw.Write(PackedStreamSize);
            bw.Write(FileType);
            bw.Write(FileName);


        }

        /// <summary>
        /// Reads from the start regardless of position. With the signature, a new stream at
        /// position 0 holds the unpacked payload; without it, the same stream is returned with its
        /// position restored.
        /// </summary>
        private IxsafenStream GetMemoryStream(IxsafenStream stream)
        {
            long curPos = stream.Position;
            stream.Position = 0;

           
            IxsafenStream retStream=null;

            BinaryReader br = new BinaryReader(stream);
            // A stream shorter than 7 chars yields a shorter string and falls through to the raw
            // branch.
            string signature = new string(br.ReadChars(7));
            if (signature == "dimirdf")
            {
                int version = br.ReadInt32();
                this.packed = br.ReadBoolean();
                this.packType = (PackType)br.ReadInt32();
                this.streamSize = br.ReadInt64();
                this.packedStreamSize = br.ReadInt64();
                fileType = br.ReadString();
                fileName = br.ReadString();

                if (!packed)
                {                  
                    retStream = new IxsafenStream();
                    stream.CopyTo(retStream);
                    retStream.Position = 0;
                }
                else
                {
                    using (IxsafenStream zipFile = new IxsafenStream())
                    {
                        retStream = new IxsafenStream();
                        stream.CopyTo(zipFile);
                        zipFile.Position = 0;
                        ZipHelper.UnZipStream(zipFile, retStream);
                    }
                    retStream.Position = 0;

                }                
            }
            else
            {
                retStream = stream;
                stream.Position = curPos;
            }
            return retStream;
        }



    }
}
