/*
 * Platform file storage that saves and loads text asynchronously by file name, checks whether a
 * file exists and deletes files.
 */
using System.Threading.Tasks;

namespace VELNENIX
{
    public interface ISaveLoad
    {
        Task SaveTextAsync(string filename, string text);
        Task<string> LoadTextAsync(string filename);
        bool FileExists(string filename);
        void DeleteFile(string filePath);
    }
}
