/*
 * Keeps a document as a file on disk for a string property. The property's string value names the
 * file, and a FilePathInfo record carried in DataValue holds the file's data type, packing flag,
 * sizes and original name. Saving, loading and cloning run locally when DataSchema reports server
 * mode and otherwise go through IFilePropertyService, so SaveFile1, LoadFile1 and CreateClone are
 * the points where the path splits. On the local path, GetFolderName picks a subfolder per
 * DataType and GetFileName builds the name, assigning a new GUID to the string value on first use.
 * GetFullFileName rejects any name that resolves outside that subfolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Calculation.Database.Interfaces;
using Service;
using Calculation.Service;

namespace Calculation.Database
{
    [Serializable]
    public class FilePathProperty: StringProperty, Calculation.Interfaces.IType
    {
        /// <summary>
        /// The field is left out of object serialization and travels inside DataValue instead: the
        /// getter serializes it and the setter rebuilds it.
        /// </summary>
        [NonSerialized]
        FilePathInfo info = new FilePathInfo();

        public FilePathProperty():base()
        {
            Name = "Document";
        }
                
        /// <summary>
        /// The DataType chosen here decides the subfolder under the documents root where
        /// GetFolderName places this property's file.
        /// </summary>
        public FilePathProperty(Calculation.Service.DataType dataType):base()
        {
            Name = "Document";
            info = new FilePathInfo();
            info.DataType = dataType;
        }

        public int TypeId
        {
            get
            {
                return 1023;
            }
        }

        public override String Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// Returns the serialized info record rather than the base bytes; it yields null only after
        /// Info has been set to null.
        /// </summary>
        public override byte[] DataValue
        {
            get
            {
                if (info != null)
                {
                    SerializationWriter writer = SerializationWriter.GetWriter(100);
                    writer.WriteRemotableObject(info);
                    return writer.GetStream();
                }
                else
                    return null;
            }
            // The base keeps the raw bytes. Null or empty input resets info to the defaults: not
            // packed, DataType Document, AddFileName true and an empty FileName.
            set
            {
                base.DataValue = value;
                if (value != null && value.Length > 0)
                {
                    SerializationReader reader = SerializationReader.GetReader(value);
                    info = new FilePathInfo();
                    reader.ReadObject(info);
                }
                else
                {
                    info = new FilePathInfo();
                }
            }
        }

        public override string StringValue
        {
            get
            {
                return base.StringValue;
            }
            set
            {
                base.StringValue = value;
            }
        }

        public void SaveFile(Stream stream)
        {
            this.SaveFile(stream, Info);
        }

        /// <summary>
        /// Info is replaced first because the name, the folder and the packing step all read it.
        /// The whole stream is copied from position 0 into a byte array, stored through SaveFile1
        /// under ParentId, and then SaveProperty persists the property, including any GUID that
        /// GetFileName has just assigned. A null stream passes null data, which on the server
        /// deletes the existing file.
        /// </summary>
        public void SaveFile(Stream stream, FilePathInfo streaminfo)
        {
            Calculation.Service.LogManager.Add("SAVEFILE", false);

            Info = streaminfo;
            // Besides supplying the logged path, this call ensures an empty StringValue receives
            // its GUID before the property is saved.
            String fileName = GetFileName();
            fileName = GetFolderName() + fileName;

            Calculation.Service.LogManager.Add("fileName = " + fileName, false);
            byte[] stream2 = null;
            if (stream != null)
            {
                IxsafenStream buffer = new IxsafenStream();
                stream.Position = 0;
                stream.CopyTo(buffer);
                buffer.Position = 0;
                stream2 = buffer.ToArray();
            }
            this.SaveFile1(stream2, this.ParentId);
            Parent.Connector.SaveProperty(this);
        }

        /// <summary>
        /// In server mode the file is written directly; otherwise the bytes and this object's
        /// remote handle are passed to IFilePropertyService.
        /// </summary>
        public void SaveFile1(byte[] data, int parentId)
        {
            if (DataSchema.Instance.Server)
            {
                this.SaveFile(data, parentId);
            }
            else
            {
                IFilePropertyService service = DatabaseHelper.Connector.GetService<IFilePropertyService>();
                service.SaveFile(data, ((IRemoteObject)this).RemoteObject, parentId);
            }
        }

        /// <summary>
        /// StreamSize and PackedStreamSize both start as the raw length. When Info.Packed is set,
        /// the zipped bytes are written and PackedStreamSize becomes their length; for example,
        /// 1000 raw bytes that zip to 300 give StreamSize 1000 and PackedStreamSize 300.
        /// File.WriteAllBytes replaces any existing file, and null data deletes the file if it
        /// exists.
        /// </summary>
        public void SaveFile(byte[] data, int parentId)
        {
            Calculation.Service.LogManager.Add("SAVEFILE", false);

            String fileName = GetFileName(null, parentId);

            Stream stream = null;
            if (data != null)
                stream = new IxsafenStream(data);

            fileName = GetFullFileName(GetFolderName(), fileName);

            Calculation.Service.LogManager.Add("fileName = " + fileName, false);
            if (stream != null)
            {
                IxsafenStream newStream = new IxsafenStream();
                stream.Position = 0;
                Info.StreamSize = stream.Length;
                Info.PackedStreamSize = stream.Length;
                if (Info.Packed)
                {
                    using (IxsafenStream packStream = new IxsafenStream())
                    {
                        Calculation.Service.ZipHelper.ZipStream(stream, packStream);
                        packStream.Position = 0;
                        Info.PackedStreamSize = packStream.Length;
                        packStream.CopyTo(newStream);
                        newStream.Position = 0;
                    }
                }
                else
                {
                    newStream.Position = 0;
                    stream.CopyTo(newStream);
                    newStream.Position = 0;
                }
                newStream.Position = 0;

                byte[] data2 = newStream.ToArray();
                Calculation.Service.LogManager.Add("newStream.Size = " + data2.Length.ToString(), false);

                File.WriteAllBytes(fileName, data2);
            }
            else
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
        }

        /// <summary>
        /// Returns the bytes exactly as stored, still zipped when Info.Packed is set, or null when
        /// no file exists for this name and parentId.
        /// </summary>
        public byte[] LoadFile(int parentId)
        {
            byte[] data = null;

            string fileName = GetFileName(null, parentId);
            fileName = GetFullFileName(GetFolderName(), fileName);

            if (File.Exists(fileName))
            {
                FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read);
                IxsafenStream stream = new IxsafenStream();
                fs.CopyTo(stream);
                fs.Close();
                stream.Position = 0;
                data = stream.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Uses the same server or service split as SaveFile1.
        /// </summary>
        public byte[] LoadFile1(int parentId)
        {
            if (DataSchema.Instance.Server)
            {
                return this.LoadFile(parentId);
            }
            else
            {
                IFilePropertyService service = DatabaseHelper.Connector.GetService<IFilePropertyService>();
                return service.LoadFile(((IRemoteObject)this).RemoteObject, parentId);
            }
        }

        /// <summary>
        /// The result is positioned at 0 and is unzipped when Info.Packed is set. It is never null:
        /// when there is no file it is an empty stream, so callers must test Length rather than
        /// null.
        /// </summary>
        public IxsafenStream LoadFile()
        {
            IxsafenStream outputStream = new IxsafenStream();

            if (!Info.Packed)
            {
                byte[] data = LoadFile1(ParentId);

                if (data != null)
                {
                    outputStream = new IxsafenStream(data);
                    outputStream.Position = 0;
                }
            }
            else
            {
                using (IxsafenStream inputStream = new IxsafenStream())
                {
                    byte[] data = LoadFile1(ParentId);

                    if (data != null)
                    {
                        inputStream.Write(data, 0, data.Length);
                        inputStream.Position = 0;
                        Calculation.Service.ZipHelper.UnZipStream(inputStream, outputStream);
                    }
                }
                outputStream.Position = 0;
            }
            return outputStream;
        }

        public FilePathInfo Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
            }
        }

        /// <summary>
        /// Calling this changes the property: an empty StringValue is first replaced by a new GUID.
        /// The parent id adds only its sign to the name. A parentId of 0 takes the id from the
        /// parent argument, or from Parent when that argument is null, and a negative id prefixes
        /// "-". When AddFileName is set and info.FileName is not empty, "_" and the original name
        /// are appended. Example: StringValue "abc", parentId -5 and FileName "plan.pdf" give
        /// "-abc_plan.pdf".
        /// </summary>
        public String GetFileName(DBObject parent = null, int parentId = 0)
        {
            String fileName = this.StringValue;

            if (String.IsNullOrEmpty(fileName))
            {
                StringValue = System.Guid.NewGuid().ToString();
            }
            fileName = StringValue;

            if (parentId == 0)
            {
                if (parent == null)
                    parent = Parent;

                if (parent != null)
                    parentId = parent.Id;
            }

            if (parentId < 0)
                fileName = "-" + fileName;

            if (!String.IsNullOrEmpty(info.FileName) && info.AddFileName)
            {
                fileName += "_" + info.FileName;
            }

            return fileName;
        }

        /// <summary>
        /// The root is DocumentsFilesPath, or FilePath when that is empty. Then \DataType\ is
        /// appended and the directory is created if it is missing; root R with DataType Document
        /// gives R\Document\. The trailing backslash is needed because GetFullFileName concatenates
        /// folder and name directly.
        /// </summary>
        public String GetFolderName()
        {
            String Path = ApplicationOptions.DocumentsFilesPath;
            if (string.IsNullOrEmpty(Path))
            {
                Path = ApplicationOptions.FilePath;
            }

            String DataTypeName = Info.DataType.ToString();
            Path += "\\" + DataTypeName + "\\";

            if (!Directory.Exists(Path))
            {
                Directory.CreateDirectory(Path);
            }

            return Path;
        }

        /// <summary>
        /// Copies the file named for oldParent to the name for the current Parent in the same
        /// folder, overwriting any existing file. Only the sign of the parent id enters the name,
        /// so an old parent id of -3 and a current id of 10 copy "-abc" to "abc". If the source
        /// file is missing, nothing happens.
        /// </summary>
        public void CopyFile(DBObject oldParent)
        {            
            String fileName = GetFileName();
            String Name = this.Name.Replace("Document.", "");
            String Path = GetFolderName();

            String fullFileName = GetFullFileName(Path, fileName);
            String oldFullFileName = GetFullFileName(Path, GetFileName(oldParent, 0));

            if (File.Exists(oldFullFileName))
            {
                File.Copy(oldFullFileName, fullFileName, true);
            }
        }        

        /// <summary>
        /// Performs the same copy as CopyFile.
        /// </summary>
        public void CheckOut(DBObject oldParent)
        {
            String fileName = GetFileName();
            String Name = this.Name.Replace("Document.", "");
            String Path = GetFolderName();

            String fullFileName = GetFullFileName(Path, fileName);
            String oldFullFileName = GetFullFileName(Path, GetFileName(oldParent, 0));

            if (File.Exists(oldFullFileName))
            {
                File.Copy(oldFullFileName, fullFileName, true);
            }
        }

        /// <summary>
        /// In server mode CreateCloneServer changes StringValue in place and its return value is
        /// not needed. Otherwise the service returns the new string value, which is assigned here.
        /// </summary>
        public void CreateClone()
        {
            if (DataSchema.Instance.Server)
            {
                this.CreateCloneServer();
            }
            else
            {
                IFilePropertyService service = DatabaseHelper.Connector.GetService<IFilePropertyService>();
                string value = service.CreateClone(((IRemoteObject)this).RemoteObject, 0);
                this.StringValue = value;
            }
        }

        /// <summary>
        /// When the file exists, "_" plus a new GUID is appended to StringValue and the file is
        /// copied to the resulting name, so this property then points to its own copy; for example,
        /// "abc" becomes "abc_&lt;guid&gt;". With no file, StringValue is left unchanged.
        /// StringValue is returned in both cases.
        /// </summary>
        public string CreateCloneServer()
        {
            String fileName = GetFileName();
            String Name = this.Name.Replace("Document.", "");
            String Path = GetFolderName();

            String fullFileName = GetFullFileName(Path, fileName);
            if (File.Exists(fullFileName))
            {
                String newValue = StringValue + "_" + System.Guid.NewGuid().ToString();
                StringValue = newValue;
                String newFileName = GetFileName();
                File.Copy(fullFileName, GetFullFileName(Path, newFileName), true);
            }

            return StringValue;
        }

        /// <summary>
        /// Both paths are resolved to absolute form. The combined path must be strictly longer than
        /// the folder and start with it, compared without regard to case; otherwise
        /// UnauthorizedAccessException is thrown. For example, "..\x" resolves beside the folder
        /// and is rejected. The unresolved concatenation is returned, so the folder must end with a
        /// separator.
        /// </summary>
        private static String GetFullFileName(String folder, String fileName)
        {
            String fullFolder = System.IO.Path.GetFullPath(folder);
            String fullName = System.IO.Path.GetFullPath(folder + fileName);
            if (fullName.Length <= fullFolder.Length || !fullName.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("File name is outside the documents folder: " + fileName);
            return folder + fileName;
        }
    }

    /// <summary>
    /// Holds file metadata stored inside FilePathProperty.DataValue. The defaults are: not packed,
    /// type "file", empty FileName, DataType Document and AddFileName true.
    /// </summary>
    public class FilePathInfo : IRemotable
    {
        bool packed = false;
        PackType packType = PackType.None;
        long streamSize;
        long packedStreamSize;
        String fileType = "file";
        String fileName = "";
        DataType dataType = DataType.Document;
        bool addFileName = true;
        int readVersion = 0;

        /// <summary>
        /// Setting Packed keeps PackType in step: true gives Zip and false gives None. Setting
        /// PackType alone does not change Packed.
        /// </summary>
        public bool Packed
        {
            get
            {
                return packed;
            }
            set
            {
                this.packed = value;
                if (packed)
                {
                    packType = PackType.Zip;
                }
                else
                    packType = PackType.None;
            }
        }

        public PackType PackType
        {
            get
            {
                return this.packType;
            }
            set
            {
                this.packType = value;
            }
        }

        public long StreamSize
        {
            get
            {
                return this.streamSize;
            }
            set
            {
                this.streamSize = value;
            }
        }

        public long PackedStreamSize
        {
            get
            {
                return this.packedStreamSize;
            }
            set
            {
                this.packedStreamSize = value;
            }
        }

        public String FileType
        {
            get
            {
                return this.fileType;
            }
            set
            {
                this.fileType = value;
            }
        }

        public String FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Version 2 matches Write, which always emits the AddFileName flag.
        /// </summary>
        public int Version
        {
            get
            {
                return 2;     
            }
        }

        public int ReadVersion
        {
            get
            {
                return this.readVersion;
            }
            set
            {
                this.readVersion = value;
            }
        }

        public DataType DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                this.dataType = value;
            }
        }

        public bool AddFileName
        {
            get
            {
                return addFileName;
            }
            set
            {
                addFileName = value;
            }
        }

        #region IRemotable Members

        /// <summary>
        /// Fields must be read in the same order that Write emits them. AddFileName is read only
        /// when ReadVersion is above 1 and otherwise becomes false. ReadVersion must therefore be
        /// set before Read runs; with the default of 0, the trailing boolean is not consumed.
        /// </summary>
        public void Read(SerializationReader reader)
        {
            packed = reader.ReadBoolean();
            packType = (PackType)reader.ReadInt32();
            streamSize = reader.ReadInt64();
            packedStreamSize = reader.ReadInt64();
            fileType = reader.ReadString();
            fileName = reader.ReadString();
            dataType = (DataType)reader.ReadInt32();
            if (this.ReadVersion > 1)
            {
                addFileName = reader.ReadBoolean();
            }
            else
            {
                addFileName = false;
            }
        }

        public void Write(SerializationWriter writer)
        {
            writer.Write(Packed);
            writer.Write((int)PackType);
            writer.Write(StreamSize);
            writer.Write(PackedStreamSize);
            writer.Write(FileType);
            writer.Write(FileName);
            writer.Write((int)DataType);
            writer.Write(AddFileName);
        }

        #endregion
    }

}
