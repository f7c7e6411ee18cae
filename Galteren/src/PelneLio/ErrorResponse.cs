/*
 * Turns a server error payload, read with Newtonsoft.Json, into an AppException that carries the
 * response type in its Data under the key "ErrorResponseType". The static helpers let a catcher
 * test for that key and read its value back, falling back to UNKNOWN.
 */
using Galteren.Utility;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Galteren.PelneLio
{
    /// <summary>
    /// Error response returned by the server, with its error text and response type.
    /// </summary>
    public class ErrorResponse
    {
        public ErrorResponse(string errorText, ErrorResponseType errorResponseType)
        {
            ErrorText = errorText;
            ErrorResponseType = errorResponseType;
        }
        public string ErrorText { get; set; }

        /// <summary>
        /// When the JSON omits this property, Populate makes the deserializer set UNKNOWN instead
        /// of the enum's zero value.
        /// </summary>
        [DefaultValue(ErrorResponseType.UNKNOWN)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public ErrorResponseType ErrorResponseType { get; set; }

        public static ErrorResponse GetErrorResponse(string msg)
        {
            return JsonConvert.DeserializeObject<ErrorResponse>(msg);
        }

        public AppException GetException()
        {
            // The enum value is boxed into Data, which is the type GetExceptionResponseType checks
            // for when reading it back.
            return new AppException(ErrorText) { Data = { ["ErrorResponseType"] = ErrorResponseType } };
        }
        /// <summary>
        /// Only AppException instances can match; any other exception returns false even if its
        /// Data holds the same key.
        /// </summary>
        public static bool ExceptionHasResponseType(Exception ex)
        {
            if (ex is AppException)
            {
                foreach (System.Collections.DictionaryEntry data in ex.Data)
                {
                    if (data.Key.ToString() == "ErrorResponseType")
                        return true;
                }
            }
            return false;
        }
        public static ErrorResponseType GetExceptionResponseType(AppException ex)
        {
            foreach (System.Collections.DictionaryEntry data in ex.Data)
            {
                // A stored value that is not an ErrorResponseType, or is an undefined enum number,
                // maps to UNKNOWN.
                if (data.Key.ToString() == "ErrorResponseType")
                    return data.Value is ErrorResponseType && Enum.IsDefined(typeof(ErrorResponseType), data.Value)
                        ? (ErrorResponseType) data.Value
                        : ErrorResponseType.UNKNOWN;
            }
            // Reached only when the key is absent, so callers check ExceptionHasResponseType
            // first.
            throw new AppException("ExceptionResponseType not found in exception", ex);
        }
    }
}
