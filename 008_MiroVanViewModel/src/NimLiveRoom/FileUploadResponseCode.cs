/*
 * Outcomes of a file upload. TypeError is an alias with the same value as FileSuffixError, which
 * is 0.
 */
namespace MiroVan.ViewModel.NimLiveRoom
{
    public enum FileUploadResponseCode
    {
        FileSuffixError,
        FileStartUpload,
        FileUploadSuccess,
        FileUploadFailed,
        WordToPdfError,
        TypeError = FileSuffixError
    }
}
