using System.Threading;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    ///     Service to get and manage document objects.
    /// </summary>
    public interface IDocumentService
    {
        /// <summary>
        /// Downloads all documents to the device; the token lets the caller cancel a long transfer.
        /// </summary>
        Task SyncronizeAllDocumentsAsync(CancellationToken token);

        /// <summary>
        ///     Given a relative path to the devices local folder, this method returns the absolute path to the same document.
        /// </summary>
        string GetAbsolutePath(string relativePath);


        /// <summary>
        /// Expects the same path form that GetAbsolutePath produces.
        /// </summary>
        bool ExistOnDevice(string path);
    }
}
