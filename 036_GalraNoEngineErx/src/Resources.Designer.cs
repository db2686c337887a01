namespace GalraNo.Engine.Erx {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GalraNo.Engine.Erx.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string DURATION_MAX_LENGTH {
            get {
                return ResourceManager.GetString("DURATION_MAX_LENGTH", resourceCulture);
            }
        }
        
        internal static string ERX_DEA_LIMIT_EXCEEDED {
            get {
                return ResourceManager.GetString("ERX_DEA_LIMIT_EXCEEDED", resourceCulture);
            }
        }
        
        internal static string ERX_DEA_LIMIT_NOT_CHECKED {
            get {
                return ResourceManager.GetString("ERX_DEA_LIMIT_NOT_CHECKED", resourceCulture);
            }
        }
        
        internal static string ERX_DEA_LIMIT_OUT_OF_RANGE {
            get {
                return ResourceManager.GetString("ERX_DEA_LIMIT_OUT_OF_RANGE", resourceCulture);
            }
        }
        
        internal static string INSTRUCTIONS_TOO_LONG {
            get {
                return ResourceManager.GetString("INSTRUCTIONS_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string INVALID_REFILL_AMOUNT {
            get {
                return ResourceManager.GetString("INVALID_REFILL_AMOUNT", resourceCulture);
            }
        }
        
        internal static string MEDICATION_IS_NOT_ACTIVE {
            get {
                return ResourceManager.GetString("MEDICATION_IS_NOT_ACTIVE", resourceCulture);
            }
        }
        
        internal static string MEDICATION_NAME_REQUIRED {
            get {
                return ResourceManager.GetString("MEDICATION_NAME_REQUIRED", resourceCulture);
            }
        }
        
        internal static string MEDICATION_REFILLS_REQUIRED {
            get {
                return ResourceManager.GetString("MEDICATION_REFILLS_REQUIRED", resourceCulture);
            }
        }
        
        internal static string MEDICATION_WRITTEN_DATE_REQUIRED {
            get {
                return ResourceManager.GetString("MEDICATION_WRITTEN_DATE_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PATIENT_ADDRESS_TOO_LONG {
            get {
                return ResourceManager.GetString("PATIENT_ADDRESS_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string PATIENT_DOB_REQUIRED {
            get {
                return ResourceManager.GetString("PATIENT_DOB_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PATIENT_FIRST_REQUIRED {
            get {
                return ResourceManager.GetString("PATIENT_FIRST_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PATIENT_FIRST_TOO_LONG {
            get {
                return ResourceManager.GetString("PATIENT_FIRST_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string PATIENT_GENDER_REQUIRED {
            get {
                return ResourceManager.GetString("PATIENT_GENDER_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PATIENT_LAST_REQUIRED {
            get {
                return ResourceManager.GetString("PATIENT_LAST_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PATIENT_LAST_TOO_LONG {
            get {
                return ResourceManager.GetString("PATIENT_LAST_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string PERSON_NOT_FOUND {
            get {
                return ResourceManager.GetString("PERSON_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string PHARMACY_NCPDPID_REQUIRED {
            get {
                return ResourceManager.GetString("PHARMACY_NCPDPID_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PHARMACY_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("PHARMACY_NOT_SUPPORTED", resourceCulture);
            }
        }
        
        internal static string PHARMACY_STORE_NAME_REQUIRED {
            get {
                return ResourceManager.GetString("PHARMACY_STORE_NAME_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBED_ELSEWHERE {
            get {
                return ResourceManager.GetString("PRESCRIBED_ELSEWHERE", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_ADDRESS_CITY_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_ADDRESS_CITY_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_ADDRESS_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_ADDRESS_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_ADDRESS_STATE_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_ADDRESS_STATE_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_ADDRESS_TOO_LONG {
            get {
                return ResourceManager.GetString("PRESCRIBER_ADDRESS_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_ADDRESS_ZIP_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_ADDRESS_ZIP_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_CANNOT_ERX {
            get {
                return ResourceManager.GetString("PRESCRIBER_CANNOT_ERX", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_LAST_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_LAST_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_NOT_ENROLLED {
            get {
                return ResourceManager.GetString("PRESCRIBER_NOT_ENROLLED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_NOT_FOUND {
            get {
                return ResourceManager.GetString("PRESCRIBER_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_PHONE_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_PHONE_REQUIRED", resourceCulture);
            }
        }
        
        internal static string PRESCRIBER_SPI_REQUIRED {
            get {
                return ResourceManager.GetString("PRESCRIBER_SPI_REQUIRED", resourceCulture);
            }
        }
        
        internal static string QUANTITY_MAX_LENGTH {
            get {
                return ResourceManager.GetString("QUANTITY_MAX_LENGTH", resourceCulture);
            }
        }
        
        internal static string QUANTITY_NON_NUMERIC {
            get {
                return ResourceManager.GetString("QUANTITY_NON_NUMERIC", resourceCulture);
            }
        }
        
        internal static string QUANTITY_NOT_SET {
            get {
                return ResourceManager.GetString("QUANTITY_NOT_SET", resourceCulture);
            }
        }
        
        internal static string REFILLS_MAX_LENGTH {
            get {
                return ResourceManager.GetString("REFILLS_MAX_LENGTH", resourceCulture);
            }
        }
        
        internal static string REFILL_DEA_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("REFILL_DEA_NOT_SUPPORTED", resourceCulture);
            }
        }
        
        internal static string SIG_CONTAINS_NEWLINE {
            get {
                return ResourceManager.GetString("SIG_CONTAINS_NEWLINE", resourceCulture);
            }
        }
        
        internal static string SIG_IS_BLANK {
            get {
                return ResourceManager.GetString("SIG_IS_BLANK", resourceCulture);
            }
        }
        
        internal static string SIG_TOO_LONG {
            get {
                return ResourceManager.GetString("SIG_TOO_LONG", resourceCulture);
            }
        }
        
        internal static string SUPERVISOR_NOT_VALID {
            get {
                return ResourceManager.GetString("SUPERVISOR_NOT_VALID", resourceCulture);
            }
        }
        
        internal static string SUPERVISOR_REQUIRED {
            get {
                return ResourceManager.GetString("SUPERVISOR_REQUIRED", resourceCulture);
            }
        }
        
        internal static string UNABLE_TO_RENEW_MEDICATION {
            get {
                return ResourceManager.GetString("UNABLE_TO_RENEW_MEDICATION", resourceCulture);
            }
        }
    }
}
