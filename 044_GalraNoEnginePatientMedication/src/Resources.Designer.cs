namespace GalraNo.Engine.PatientMedication {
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
                    resourceMan = new global::System.Resources.ResourceManager("GalraNo.Engine.PatientMedication.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string ADD_ERR_INVALID_NDC_ID {
            get {
                return ResourceManager.GetString("ADD_ERR_INVALID_NDC_ID", resourceCulture);
            }
        }
        
        internal static string ADD_ERR_UNIQUE_ID_NOT_SET {
            get {
                return ResourceManager.GetString("ADD_ERR_UNIQUE_ID_NOT_SET", resourceCulture);
            }
        }
        
        internal static string ALLERGY_INEFFECTIVE_DESC {
            get {
                return ResourceManager.GetString("ALLERGY_INEFFECTIVE_DESC", resourceCulture);
            }
        }
        
        internal static string NOTE_TEXT_MARK_INEFFECTIVE {
            get {
                return ResourceManager.GetString("NOTE_TEXT_MARK_INEFFECTIVE", resourceCulture);
            }
        }
        
        internal static string NOTE_TYPE_GENERAL {
            get {
                return ResourceManager.GetString("NOTE_TYPE_GENERAL", resourceCulture);
            }
        }
        
        internal static string NOTE_TYPE_NONE {
            get {
                return ResourceManager.GetString("NOTE_TYPE_NONE", resourceCulture);
            }
        }
        
        internal static string NOTE_TYPE_PATIENT {
            get {
                return ResourceManager.GetString("NOTE_TYPE_PATIENT", resourceCulture);
            }
        }
        
        internal static string NOTE_TYPE_PRESCRIBE {
            get {
                return ResourceManager.GetString("NOTE_TYPE_PRESCRIBE", resourceCulture);
            }
        }
        
        internal static string NOTE_TYPE_STOP {
            get {
                return ResourceManager.GetString("NOTE_TYPE_STOP", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_DEA_MEDID_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_DEA_MEDID_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_DEA_PRN_DUR_SETTING {
            get {
                return ResourceManager.GetString("VLD_ERR_DEA_PRN_DUR_SETTING", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_DEA_REFILL_QTY {
            get {
                return ResourceManager.GetString("VLD_ERR_DEA_REFILL_QTY", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_DIAGNOSIS_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_DIAGNOSIS_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_LOCATION_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_LOCATION_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_NO_LONGER_AVAILABLE {
            get {
                return ResourceManager.GetString("VLD_ERR_NO_LONGER_AVAILABLE", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_PRIOR_AUTH_DATE_INVALID {
            get {
                return ResourceManager.GetString("VLD_ERR_PRIOR_AUTH_DATE_INVALID", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_PROVIDER_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_PROVIDER_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_QTY_INVALID {
            get {
                return ResourceManager.GetString("VLD_ERR_QTY_INVALID", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_QTY_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_QTY_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_REFILL_QTY_INVALID {
            get {
                return ResourceManager.GetString("VLD_ERR_REFILL_QTY_INVALID", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_REFILL_QTY_NON_NUMERIC {
            get {
                return ResourceManager.GetString("VLD_ERR_REFILL_QTY_NON_NUMERIC", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_SAMPLE_EXP_DATE_INVALID {
            get {
                return ResourceManager.GetString("VLD_ERR_SAMPLE_EXP_DATE_INVALID", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_SIG_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_SIG_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_START_DATE_GT_STOP_DATE {
            get {
                return ResourceManager.GetString("VLD_ERR_START_DATE_GT_STOP_DATE", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_START_DATE_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_START_DATE_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VLD_ERR_STOP_DATE_REQUIRED {
            get {
                return ResourceManager.GetString("VLD_ERR_STOP_DATE_REQUIRED", resourceCulture);
            }
        }
    }
}
