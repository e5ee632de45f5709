// Stand-in for XNA's Microsoft.Xna.Framework.Storage.StorageContainer: a working replacement
// that keeps a container's files in one folder of the StorageDevice stand-in's root.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Resolves each name inside this folder, turning backslashes into the local separator, and
    /// rejects a disposed container, an empty name, or a name whose full path leaves the folder.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        readonly string path;

        bool disposed;

        internal StorageContainer(string path)
        {
            this.path = path;
        }

        string PathOf(string file)
        {
            if (disposed)
                throw new ObjectDisposedException("StorageContainer");
            if (string.IsNullOrEmpty(file))
                throw new ArgumentNullException("file");
            string full = Path.GetFullPath(Path.Combine(path, file.Replace('\\', Path.DirectorySeparatorChar)));
            if (!full.StartsWith(Path.GetFullPath(path) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new ArgumentException("The file lies outside the container.", "file");
            return full;
        }

        public Stream CreateFile(string file)
        {
            return File.Create(PathOf(file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(PathOf(file), fileMode);
        }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess)
        {
            return File.Open(PathOf(file), fileMode, fileAccess);
        }

        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        public string[] GetFileNames(string searchPattern)
        {
            PathOf("x");
            string[] files = Directory.GetFiles(path, searchPattern);
            for (int i = 0; i < files.Length; i++)
                files[i] = Path.GetFileName(files[i]);
            return files;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
