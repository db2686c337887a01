namespace GalraNo.Engine.MedicationMaster {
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
                    resourceMan = new global::System.Resources.ResourceManager("GalraNo.Engine.MedicationMaster.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string DOSAGE_INFO {
            get {
                return ResourceManager.GetString("DOSAGE_INFO", resourceCulture);
            }
        }
        
        internal static string DOSAGE_INFO_DAILY {
            get {
                return ResourceManager.GetString("DOSAGE_INFO_DAILY", resourceCulture);
            }
        }
        
        internal static string DOSAGE_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("DOSAGE_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        internal static string DOSAGE_WARNING {
            get {
                return ResourceManager.GetString("DOSAGE_WARNING", resourceCulture);
            }
        }
        
        internal static string ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION {
            get {
                return ResourceManager.GetString("ERROR_MISSING_DATA_CALCULATE_DOSING_QTY_AND_DURATION", resourceCulture);
            }
        }
        
        internal static string SIG_ERROR {
            get {
                return ResourceManager.GetString("SIG_ERROR", resourceCulture);
            }
        }
        
        internal static string PRN_AGITATION {
            get {
                return ResourceManager.GetString("PRN_AGITATION", resourceCulture);
            }
        }
        
        internal static string PRN_ANGINA {
            get {
                return ResourceManager.GetString("PRN_ANGINA", resourceCulture);
            }
        }
        
        internal static string PRN_ANXIETY {
            get {
                return ResourceManager.GetString("PRN_ANXIETY", resourceCulture);
            }
        }
        
        internal static string PRN_BLEEDING {
            get {
                return ResourceManager.GetString("PRN_BLEEDING", resourceCulture);
            }
        }
        
        internal static string PRN_BRONCOSPASM {
            get {
                return ResourceManager.GetString("PRN_BRONCOSPASM", resourceCulture);
            }
        }
        
        internal static string PRN_CHEST_CONGESTION {
            get {
                return ResourceManager.GetString("PRN_CHEST_CONGESTION", resourceCulture);
            }
        }
        
        internal static string PRN_CHEST_CONGESTION_AND_COUGH {
            get {
                return ResourceManager.GetString("PRN_CHEST_CONGESTION_AND_COUGH", resourceCulture);
            }
        }
        
        internal static string PRN_CONGESTION {
            get {
                return ResourceManager.GetString("PRN_CONGESTION", resourceCulture);
            }
        }
        
        internal static string PRN_CONGESTION_AND_COUGH {
            get {
                return ResourceManager.GetString("PRN_CONGESTION_AND_COUGH", resourceCulture);
            }
        }
        
        internal static string PRN_CONSTIPATION {
            get {
                return ResourceManager.GetString("PRN_CONSTIPATION", resourceCulture);
            }
        }
        
        internal static string PRN_COUGH {
            get {
                return ResourceManager.GetString("PRN_COUGH", resourceCulture);
            }
        }
        
        internal static string PRN_DIARRHEA {
            get {
                return ResourceManager.GetString("PRN_DIARRHEA", resourceCulture);
            }
        }
        
        internal static string PRN_DIZZINESS {
            get {
                return ResourceManager.GetString("PRN_DIZZINESS", resourceCulture);
            }
        }
        
        internal static string PRN_DRY_EYE {
            get {
                return ResourceManager.GetString("PRN_DRY_EYE", resourceCulture);
            }
        }
        
        internal static string PRN_DRY_MOUTH {
            get {
                return ResourceManager.GetString("PRN_DRY_MOUTH", resourceCulture);
            }
        }
        
        internal static string PRN_DRY_SKIN {
            get {
                return ResourceManager.GetString("PRN_DRY_SKIN", resourceCulture);
            }
        }
        
        internal static string PRN_EYE_PAIN {
            get {
                return ResourceManager.GetString("PRN_EYE_PAIN", resourceCulture);
            }
        }
        
        internal static string PRN_FEVER {
            get {
                return ResourceManager.GetString("PRN_FEVER", resourceCulture);
            }
        }
        
        internal static string PRN_HEADACHE {
            get {
                return ResourceManager.GetString("PRN_HEADACHE", resourceCulture);
            }
        }
        
        internal static string PRN_HEARTBURN {
            get {
                return ResourceManager.GetString("PRN_HEARTBURN", resourceCulture);
            }
        }
        
        internal static string PRN_HEMORRHOIDS {
            get {
                return ResourceManager.GetString("PRN_HEMORRHOIDS", resourceCulture);
            }
        }
        
        internal static string PRN_INSOMNIA {
            get {
                return ResourceManager.GetString("PRN_INSOMNIA", resourceCulture);
            }
        }
        
        internal static string PRN_INSULIN_COVERAGE_FOR_ELEV_BS {
            get {
                return ResourceManager.GetString("PRN_INSULIN_COVERAGE_FOR_ELEV_BS", resourceCulture);
            }
        }
        
        internal static string PRN_ITCHING {
            get {
                return ResourceManager.GetString("PRN_ITCHING", resourceCulture);
            }
        }
        
        internal static string PRN_ITCHING_AND_RASH {
            get {
                return ResourceManager.GetString("PRN_ITCHING_AND_RASH", resourceCulture);
            }
        }
        
        internal static string PRN_ITCHING_AND_REDNESS {
            get {
                return ResourceManager.GetString("PRN_ITCHING_AND_REDNESS", resourceCulture);
            }
        }
        
        internal static string PRN_NAUSEA {
            get {
                return ResourceManager.GetString("PRN_NAUSEA", resourceCulture);
            }
        }
        
        internal static string PRN_NAUSEA_AND_VOMITING {
            get {
                return ResourceManager.GetString("PRN_NAUSEA_AND_VOMITING", resourceCulture);
            }
        }
        
        internal static string PRN_PAIN {
            get {
                return ResourceManager.GetString("PRN_PAIN", resourceCulture);
            }
        }
        
        internal static string PRN_PAIN_AND_OR_FEVER {
            get {
                return ResourceManager.GetString("PRN_PAIN_AND_OR_FEVER", resourceCulture);
            }
        }
        
        internal static string PRN_PAIN_MILD_1_3_ON_PAIN_SCALE {
            get {
                return ResourceManager.GetString("PRN_PAIN_MILD_1_3_ON_PAIN_SCALE", resourceCulture);
            }
        }
        
        internal static string PRN_PAIN_MODERATE_4_6_ON_PAIN_SCALE {
            get {
                return ResourceManager.GetString("PRN_PAIN_MODERATE_4_6_ON_PAIN_SCALE", resourceCulture);
            }
        }
        
        internal static string PRN_PAIN_SEVERE_7_10_ON_PAIN_SCALE {
            get {
                return ResourceManager.GetString("PRN_PAIN_SEVERE_7_10_ON_PAIN_SCALE", resourceCulture);
            }
        }
        
        internal static string PRN_RASH {
            get {
                return ResourceManager.GetString("PRN_RASH", resourceCulture);
            }
        }
        
        internal static string PRN_REDNESS {
            get {
                return ResourceManager.GetString("PRN_REDNESS", resourceCulture);
            }
        }
        
        internal static string PRN_RUNNY_NOSE {
            get {
                return ResourceManager.GetString("PRN_RUNNY_NOSE", resourceCulture);
            }
        }
        
        internal static string PRN_SLEEP {
            get {
                return ResourceManager.GetString("PRN_SLEEP", resourceCulture);
            }
        }
        
        internal static string PRN_SNEEZING {
            get {
                return ResourceManager.GetString("PRN_SNEEZING", resourceCulture);
            }
        }
        
        internal static string PRN_SORENESS {
            get {
                return ResourceManager.GetString("PRN_SORENESS", resourceCulture);
            }
        }
        
        internal static string PRN_SORE_THROAT {
            get {
                return ResourceManager.GetString("PRN_SORE_THROAT", resourceCulture);
            }
        }
        
        internal static string PRN_UPSET_STOMACH {
            get {
                return ResourceManager.GetString("PRN_UPSET_STOMACH", resourceCulture);
            }
        }
        
        internal static string PRN_VOMITING {
            get {
                return ResourceManager.GetString("PRN_VOMITING", resourceCulture);
            }
        }
        
        internal static string PRN_WOUND_CARE {
            get {
                return ResourceManager.GetString("PRN_WOUND_CARE", resourceCulture);
            }
        }
    }
}
