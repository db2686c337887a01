namespace GalraNo.Engine.PatientDemographics {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Demographics {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Demographics() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GalraNo.Engine.PatientDemographics.Demographics", typeof(Demographics).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string YearsAbb {
            get {
                return ResourceManager.GetString("YearsAbb", resourceCulture);
            }
        }
        
        internal static string MonthAbb {
            get {
                return ResourceManager.GetString("MonthAbb", resourceCulture);
            }
        }
        
        internal static string MonthsAbb {
            get {
                return ResourceManager.GetString("MonthsAbb", resourceCulture);
            }
        }
        
        internal static string DayAbb {
            get {
                return ResourceManager.GetString("DayAbb", resourceCulture);
            }
        }
        
        internal static string DaysAbb {
            get {
                return ResourceManager.GetString("DaysAbb", resourceCulture);
            }
        }
    }
}
