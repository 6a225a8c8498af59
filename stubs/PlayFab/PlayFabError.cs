// Stand-in for the PlayFab SDK (PlayFab): PlayFabError, the error that a call's error callback receives,
// and the PlayFabErrorCode values that the stand-in answers with (numbered as the service numbers them).
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidSteamTicket = 1010,
        FailedByPaymentProvider = 1015,
        ItemNotFound = 1047,
        InsufficientFunds = 1059,
        NotAuthenticated = 1074,
        PurchaseDoesNotExist = 1080,
        InvalidPurchaseTransactionStatus = 1081
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorMessage + " (" + Error + ", HTTP " + HttpCode + " " + HttpStatus + ")";
        }
    }
}
