/*
 * Platform file storage contract: save and load bytes or text by file name, open a file in the
 * system viewer, remove files and build an app path.
 */
using System.Threading.Tasks;

namespace GALRANIA.Core.Common.Interfaces
{
    public interface ISaveAndLoad
    {
        Task SaveFile(string fileName, byte[] data);
        Task<byte[]> LoadFile(string fileName);
        Task<FileTextAndPath> LoadTextFile(string fileName);
        void OpenFileWithDefaultOsViewer(string fileName, string title);
        void RemoveAllFilesInLocalStorage(string fileMaskStart);
        void RemoveFile(string filename);
        string AppPath(string pathFile);
    }
}
