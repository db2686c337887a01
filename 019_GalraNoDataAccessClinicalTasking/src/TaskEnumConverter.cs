/*
 * Translates between the contract's enums and Booleans and the single-character and integer codes
 * that the data layer uses. Each mapping is a pair of methods, one in each direction, built on the
 * private constants. Input that no case matches falls back to a default (Normal, None, Unassigned
 * or a space) and never throws. Response codes depend on whether the response belongs to a user or
 * a group, so the same flag has to be passed both ways for a value to survive a round trip.
 */
using System;
using GalraNo.Contract.ClinicalTasking;

namespace GalraNo.DataAccess.ClinicalTasking
{
    public static class TaskEnumConverter
    {
        /// <summary>
        /// ToPriority and ToInt map these three codes one-to-one with TaskPriority.
        /// </summary>
        private const Int32 PriorityHigh = 1;
        private const Int32 PriorityNormal = 2;
        private const Int32 PriorityLow = 3;

        /// <summary>
        /// Item-type codes are case-sensitive and each pairs with exactly one PatientItemType in
        /// ToItemType and ToChar.
        /// </summary>
        private const Char PatientDocument = 'D';
        private const Char PatientImage = 'I';
		private const Char PatientICSImage = 'S';
        private const Char PatientTemplate = 'T';
        private const Char PatientRefillRequest = 'R';
        private const Char PatientUnmatchedRequest = 'U';

        /// <summary>
        /// Unlike the other codes these are public; IsAssigned and ToStatus both switch on them.
        /// </summary>
        public const Char AssignAccepted = 'A';
        public const Char AssignSingleUser = 'Y';
        public const Char AssignGroup = 'G';

        /// <summary>
        /// A rejection has two codes, 'X' for group responses and 'D' for user responses, chosen by
        /// isUserResponse.
        /// </summary>
        private const Char ResponseAccepted = 'A';
        private const Char ResponseRejected = 'X';
        private const Char ResponseUserRejected = 'D';

        /// <summary>
        /// Writes 'Y'/'N', while ToChar(Boolean) writes '1'/'0'; ToBool reads both forms back.
        /// </summary>
        public static Char ToIndicator(Boolean value)
        {
            return value ? 'Y' : 'N';
        }

        public static Char ToChar(Boolean value)
        {
            return value ? '1' : '0';
        }

        public static Boolean ToBool(String value)
        {
            if (value == null) return false;
            // Only "1", "Y" or "y" give true, so "0", "N" and "" all give false; the null check
            // above keeps ToUpper from throwing.
            return value == "1" || value.ToUpper() == "Y";
        }

        public static TaskPriority ToPriority(Int32 priority)
        {
            switch (priority)
            {
                case PriorityHigh:
                    return TaskPriority.High;
                case PriorityLow:
                    return TaskPriority.Low;
                // Normal falls through to default, so codes 2, 0 and 99 all read as Normal.
                case PriorityNormal:
                default:
                    return TaskPriority.Normal;
            }
        }

        public static Int32 ToInt(TaskPriority priority)
        {
            switch (priority)
            {
                case TaskPriority.High:
                    return PriorityHigh;
                case TaskPriority.Normal:
                    return PriorityNormal;
                case TaskPriority.Low:
                    return PriorityLow;
                // Covers enum values cast from integers outside the declared members.
                default:
                    return PriorityNormal;
            }
        }

        public static PatientItemType ToItemType(Char itemType)
        {
            switch (itemType)
            {
                case PatientDocument:
                    return PatientItemType.Document;
                case PatientImage:
                    return PatientItemType.Image;
				case PatientICSImage:
					return PatientItemType.ICS;
                case PatientTemplate:
                    return PatientItemType.Template;
                case PatientRefillRequest:
                    return PatientItemType.RefillRequest;
                case PatientUnmatchedRequest:
                    return PatientItemType.UnmatchedRequest;
                // Matching is case-sensitive, so 'd' or any unlisted character gives None.
                default:
                    return PatientItemType.None;
            }
        }

        public static Char ToChar(PatientItemType itemType)
        {
            switch (itemType)
            {
                case PatientItemType.Document:
                    return PatientDocument;
                case PatientItemType.Image:
                    return PatientImage;
				case PatientItemType.ICS:
					return PatientICSImage;
                case PatientItemType.Template:
                    return PatientTemplate;
                case PatientItemType.RefillRequest:
                    return PatientRefillRequest;
                case PatientItemType.UnmatchedRequest:
                    return PatientUnmatchedRequest;
                default:
                    // ToItemType(' ') hits the default and returns None, so None round-trips.
                    return ' ';
            }
        }

        /// <summary>
        /// Only 'A', 'Y' and 'G' count as assigned; 'N', a space or any other character gives
        /// false.
        /// </summary>
        public static Boolean IsAssigned(Char taskAssign)
        {
            switch (taskAssign)
            {
                case AssignAccepted:
                case AssignSingleUser:
                case AssignGroup:
                    return true;
                default:
                    return false;
            }
        }

        public static TaskStatus ToStatus(Char status, Boolean isRejected, Boolean isCompleted)
        {
            // The flags outrank the status character, and rejection outranks completion: status
            // 'A' with isCompleted true gives Completed, and with both flags true gives Rejected.
            if (isRejected) return TaskStatus.Rejected;
            if (isCompleted) return TaskStatus.Completed;
            
            switch(status)
            {
                case AssignAccepted:
                    return TaskStatus.Accepted;
                case AssignSingleUser:
                case AssignGroup:
                    return TaskStatus.Assigned;
                default:
                    return TaskStatus.Unassigned;
            }
        }

        public static TaskResponse ToResponse(Char response, Boolean isUserResponse)
        {
            switch (response)
            {
                case ResponseAccepted:
                    return TaskResponse.Accepted;
                case ResponseRejected:
                    // A code of the other kind ('X' for a user, 'D' for a group) breaks out and
                    // yields None.
                    if (!isUserResponse) return TaskResponse.Rejected;
                    break;
                case ResponseUserRejected:
                    if (isUserResponse) return TaskResponse.Rejected;
                    break;
            }
            return TaskResponse.None;
        }

        public static Char ToChar(TaskResponse response, Boolean isUserResponse)
        {
            switch (response)
            {
                case TaskResponse.Accepted:
                    return ResponseAccepted;
                case TaskResponse.Rejected:
                    // For example, Rejected with isUserResponse true gives 'D', and
                    // ToResponse('D', true) returns Rejected again.
                    return isUserResponse ? ResponseUserRejected : ResponseRejected;
                default:
                    // None becomes a space, which ToResponse maps back to None.
                    return ' ';
            }
        }
    }
}
