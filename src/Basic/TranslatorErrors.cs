/*
 * Names the error codes a translation request can report, as static string fields: disabled,
 * filtered to empty, service error, wrong parameters and internal error.
 */
namespace Kiss.Basic {
    public class TranslatorErrors {
        public static string translatorDisabled = "translator_disabled";
        public static string filteredToEmpty = "filtered_to_empty";
        public static string serviceError = "service_error";
        public static string wrongParams = "wrong_params";
        public static string internalError = "internal_error";
    }
}
