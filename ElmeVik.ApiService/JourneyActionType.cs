/*
 * Kinds of user action a journey can wait on, numbered from 1, so zero names none.
 */
namespace ElmeVik.ApiService
{
    public enum JourneyActionType
    {
        PaymentRequired = 1,
        Share = 2,
        ContactUs = 3,
        DocumentImageUpload = 4,
        BagImageUpload = 5,
        PrintLabels = 6,
        GoToWebsite = 7,
        DocumentationRequired = 8
    }
}
