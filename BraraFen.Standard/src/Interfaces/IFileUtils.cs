/*
 * Contract for opening a file on the platform, given its path.
 */
namespace BraraFen.Standard.Interfaces
{
    public interface IFileUtils
    {
        void OpenFile(string filePath);
    }
}
