/*
 * Holds the three EVV question texts as compile-time constants, which SignatureHelp quotes word
 * for word.
 */
namespace Galteren.Model
{
    public class TelevisitConst
    {
        public const string EvvPatientAgreesWithService = "Patient agrees with service provided";
        public const string EvvPatientAgreesWithTimeOfService = "Patient agrees with time of service";
        public const string EvvPatientIsWillingAndAbleToProvideSignature = "Patient is willing and able to provide signature";
    }
}
