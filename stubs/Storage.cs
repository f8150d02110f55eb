// Stand-in for the console's storage device (Microsoft.Xna.Framework.Storage), which MonoGame
// lacks and no package serves. The selector completes at once with this machine's one device, and
// a container is a folder of that name under the user's local data folder; its files are real files.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected
        {
            // Always true here, unlike XNA, where a removed device reads false.
            get { return true; }
        }

        /// <summary>
        /// Completes at once without showing any selector, and EndShowSelector never gives null
        /// here, unlike XNA, where a cancelled selector gives null.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            return Completed(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), displayName);
            Directory.CreateDirectory(folder);
            return Completed(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        static IAsyncResult Completed<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(folder, file), fileMode);
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        public void Dispose()
        {
        }
    }
}
