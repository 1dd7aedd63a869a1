// Stand-in for Microsoft.Deployment.Compression.ArchiveInfo (WiX deployment tools): an archive file that is packed from or unpacked into a folder.
using System.IO;

namespace Microsoft.Deployment.Compression
{
    public abstract class ArchiveInfo
    {
        protected ArchiveInfo(string path)
        {
            FullName = Path.GetFullPath(path);
        }

        public string FullName { get; private set; }

        /// <summary>Extracts every file of the archive into the folder, keeping the relative paths.</summary>
        public abstract void Unpack(string destDirectory);

        /// <summary>Packs the files of the folder (not its subfolders) into the archive.</summary>
        public abstract void Pack(string sourceDirectory);
    }
}
