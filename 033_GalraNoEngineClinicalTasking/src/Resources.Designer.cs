namespace GalraNo.Engine.ClinicalTasking {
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
                    resourceMan = new global::System.Resources.ResourceManager("GalraNo.Engine.ClinicalTasking.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string AddingTaskError {
            get {
                return ResourceManager.GetString("AddingTaskError", resourceCulture);
            }
        }
        
        internal static string AllTasksTabName {
            get {
                return ResourceManager.GetString("AllTasksTabName", resourceCulture);
            }
        }
        
        internal static string EncounterIdRequired {
            get {
                return ResourceManager.GetString("EncounterIdRequired", resourceCulture);
            }
        }
        
        internal static string GetDetailsError {
            get {
                return ResourceManager.GetString("GetDetailsError", resourceCulture);
            }
        }
        
        internal static string InvalidTaskId {
            get {
                return ResourceManager.GetString("InvalidTaskId", resourceCulture);
            }
        }
        
        internal static string ItemDescriptionRequired {
            get {
                return ResourceManager.GetString("ItemDescriptionRequired", resourceCulture);
            }
        }
        
        internal static string ItemIdRequired {
            get {
                return ResourceManager.GetString("ItemIdRequired", resourceCulture);
            }
        }
        
        internal static string PersonIdRequired {
            get {
                return ResourceManager.GetString("PersonIdRequired", resourceCulture);
            }
        }
        
        internal static string TaskAlreadyAccepted {
            get {
                return ResourceManager.GetString("TaskAlreadyAccepted", resourceCulture);
            }
        }
        
        internal static string TaskDescriptionTooLong {
            get {
                return ResourceManager.GetString("TaskDescriptionTooLong", resourceCulture);
            }
        }
        
        internal static string TaskDueDateRequired {
            get {
                return ResourceManager.GetString("TaskDueDateRequired", resourceCulture);
            }
        }
        
        internal static string TaskIsNull {
            get {
                return ResourceManager.GetString("TaskIsNull", resourceCulture);
            }
        }
        
        internal static string TaskPatientItemDescriptionTooLong {
            get {
                return ResourceManager.GetString("TaskPatientItemDescriptionTooLong", resourceCulture);
            }
        }
        
        internal static string TaskSubjectTooLong {
            get {
                return ResourceManager.GetString("TaskSubjectTooLong", resourceCulture);
            }
        }
        
        internal static string UpdatingTaskError {
            get {
                return ResourceManager.GetString("UpdatingTaskError", resourceCulture);
            }
        }
        
        internal static string ValidGroupsRequired {
            get {
                return ResourceManager.GetString("ValidGroupsRequired", resourceCulture);
            }
        }
        
        internal static string ValidUsersRequired {
            get {
                return ResourceManager.GetString("ValidUsersRequired", resourceCulture);
            }
        }
    }
}
