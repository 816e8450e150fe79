/*
 * Carries the result of live room initialization and its failure reason.
 */
namespace MiroVan.ViewModel.NimLiveRoom
{
    public class GlobleInitResponseModel
    {
        public bool Success { get; set; }

        public string Reason { get; set; }
    }
}
