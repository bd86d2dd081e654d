/*
 * Downloads the files referenced by stored work order file records into the app's file store and
 * records the local path on each record. Records are grouped by URL, so each distinct URL is
 * fetched at most once per run, under a name built from a hash of the URL. ExistOnDevice and
 * GetAbsolutePath let callers check and resolve those relative paths.
 */
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Extensions;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.Platform;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class DocumentService : IDocumentService
    {
        private readonly IRepository _repository;
        private readonly IMvxFileStoreAsync _fileStoreAsync;
        private readonly IMvxFileStore _fileStore;
        public DocumentService(IRepository repository, IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync)
        {
            _repository = repository;
            _fileStore = fileStore;
            _fileStoreAsync = fileStoreAsync;
        }

        public async Task SyncronizeAllDocumentsAsync(CancellationToken token)
        {
            var allDocs = (await _repository.AsQueryable<WorkOrderFile>())
                            .ToList()
                            .GroupBy(x => x.Url);

            foreach (var group in allDocs)
            {
                // Cancellation is checked once per URL group, so a download already in progress
                // completes before the token is seen.
                token.ThrowIfCancellationRequested();

                var url = group.Key;
                // The local path is the last URL segment in lower case after a hash of the whole
                // URL, so URLs ending in the same name keep their own files.
                var name = url.Split('/').Last();
                var filePath = url.Get32HashCode().ToString("x8") + "_" + name.ToLower();

                // Files already on disk are not fetched again, yet their records still get the
                // path assigned below. A repeated run therefore only downloads what is missing.
                if (!_fileStore.Exists(filePath))
                {
                    try
                    {
                        var encodedUrl = Uri.EscapeUriString(url);
                        var bufferArray = await GetBinaryFromUrlAsync(encodedUrl);
                        await _fileStoreAsync.WriteFileAsync(filePath, bufferArray);
                    }
                    catch (Exception ex)
                    {
                        // A failed download is logged and that group's records keep their old
                        // path. The loop moves on to the next URL instead of ending the whole
                        // sync.
                        Mvx.Resolve<ILogger>().Exception(ex);
                        continue;
                    }
                }

                foreach (var item in group)
                {
                    // Records already pointing at this path are not rewritten, so a run where
                    // everything is in place issues no updates.
                    if (item.LocalFilePath == filePath)
                        continue;

                    item.LocalFilePath = filePath;
                    await _repository.UpdateAsync(item);
                }
            }
        }


        private async Task<byte[]> GetBinaryFromUrlAsync(string encodedUrl)
        {
            // The HttpClient is taken from the container and disposed after this single download.
            using (var client = Mvx.Resolve<HttpClient>())
            {
                return await client.GetByteArrayAsync(encodedUrl);
            }
        }

        public bool ExistOnDevice(string path) =>
                      !string.IsNullOrEmpty(path) && _fileStore.Exists(path);

        public string GetAbsolutePath(string relativePath) => _fileStore.NativePath(relativePath);
    }
}
