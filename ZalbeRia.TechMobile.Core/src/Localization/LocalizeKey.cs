/*
 * Keys used to look up localized user-facing strings. Values are implicit, starting at 0 for
 * AnErrorHasOccurredTemplate and rising by one. Inserting or reordering a member shifts every
 * later value, which matters wherever a key is stored or mapped by its number rather than its
 * name.
 */
namespace ZalbeRia.TechMobile.Core.Localization
{
    public enum LocalizeKey
    {
        AnErrorHasOccurredTemplate,
        FunctionNotAvailableInOfflineMode,
        OperationDisallowedByLevel10,
        LocationNotDoesNotHaveGPSCoordinate,
        JobCannotBeCheckoutDeliverables,
        JobCannotBeCheckoutMilestones,
        Working,
        Syn36,
        Warning,
        Error,
        OnLine,
        OffLine,
        Message,
        WOAcceptCheckIn,
        AllRequired,
        CheckoutFormSuccess,
        Sync,
        ForgotMessage,
        ForgotTitle,
        ForgotHint,
        UserInActiveText,
        UserBlockedText,
        UserInActiveTitle,
        UserBlockedTitle,
        MapsNotFound,
        AddSupplenentalFormMsg,
        AddSupplenentalFormTitle,
        AddSupplenentalAlert,
        AddSupplenentalInputName,
        AddSupplenentalInputDesc,
        ConnectivityProblem,
        PushNotufyError,
        DoYouReallyWantToCheckOut,
        DoYouReallyWantToCheckIn,
        GenericErrorCornTip
    }
}
