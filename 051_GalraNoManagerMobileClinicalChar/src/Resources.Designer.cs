namespace GalraNo.Manager.Mobile.ClinicalChart {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GalraNo.Manager.Mobile.ClinicalChart.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
     
        internal static string ExceptionDeleteEncounterCriteriaRequired {
            get {
                return ResourceManager.GetString("ExceptionDeleteEncounterCriteriaRequired", resourceCulture);
            }
        }
        internal static string ExceptionEncounterCriteriaRequired {
            get {
                return ResourceManager.GetString("ExceptionEncounterCriteriaRequired", resourceCulture);
            }
        }
        internal static string ExceptionGroupIdCriteriaRequired {
            get {
                return ResourceManager.GetString("ExceptionGroupIdCriteriaRequired", resourceCulture);
            }
        }
        internal static string ExceptionPermissionPatientEncounter {
            get {
                return ResourceManager.GetString("ExceptionPermissionPatientEncounter", resourceCulture);
            }
        }
        internal static string ExceptionPersonIdRequired {
            get {
                return ResourceManager.GetString("ExceptionPersonIdRequired", resourceCulture);
            }
        }
    }
}
