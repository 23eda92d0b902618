/*
 * Builds the fixed set of error and info details through Create. Each one pairs a kind with a
 * numeric code and a target. CreateRecovery copies an existing detail and marks the copy as a
 * recovery. Codes repeat across kinds: Error 10 (fan) and Info 10 (too hot) are different entries,
 * so kind and code together identify one.
 */
namespace ValbetiaErrorStructLibrary
{
    /// <summary>
    /// The errors and infos ZenriTec raises. E: error, I: info; the target is the 1-based bay
    /// (Hdd) or array (Array).
    /// </summary>
    public partial class ValbetiaErrorStructDetail
    {
        /// <summary>
        /// Entries without a target use TargetType.None with target 0.
        /// </summary>
        public static ValbetiaErrorStructDetail CreateFanFailureError() { return Create(ErrorInfoKind.Error, 10, TargetType.None, 0); }
        public static ValbetiaErrorStructDetail CreateCoolingFailureError() { return Create(ErrorInfoKind.Error, 12, TargetType.None, 0); }
        public static ValbetiaErrorStructDetail CreatePsuFailureError() { return Create(ErrorInfoKind.Error, 13, TargetType.None, 0); }
        /// <summary>
        /// The bay number is stored as given, with no range check.
        /// </summary>
        public static ValbetiaErrorStructDetail CreateHddNotFoundError(int bay) { return Create(ErrorInfoKind.Error, 16, TargetType.Hdd, bay); }
        public static ValbetiaErrorStructDetail CreateHddBrokenError(int bay) { return Create(ErrorInfoKind.Error, 30, TargetType.Hdd, bay); }
        public static ValbetiaErrorStructDetail CreateHddSmartError(int bay) { return Create(ErrorInfoKind.Error, 90, TargetType.Hdd, bay); }
        public static ValbetiaErrorStructDetail CreateTooHotInfo() { return Create(ErrorInfoKind.Info, 10, TargetType.None, 0); }
        public static ValbetiaErrorStructDetail CreateHddBadSectorsInfo(int bay) { return Create(ErrorInfoKind.Info, 11, TargetType.Hdd, bay); }
        /// <summary>
        /// Array entries carry the array number with TargetType.Array, not a bay.
        /// </summary>
        public static ValbetiaErrorStructDetail CreateDegradeModeInfo(int array) { return Create(ErrorInfoKind.Info, 12, TargetType.Array, array); }
        public static ValbetiaErrorStructDetail CreateArrayCheckingInfo(int array) { return Create(ErrorInfoKind.Info, 14, TargetType.Array, array); }
        public static ValbetiaErrorStructDetail CreateArrayRebuildingInfo(int array) { return Create(ErrorInfoKind.Info, 18, TargetType.Array, array); }
        public static ValbetiaErrorStructDetail CreateRmmProcessingInfo(int array) { return Create(ErrorInfoKind.Info, 46, TargetType.Array, array); }
        public static ValbetiaErrorStructDetail CreateDontPowerOffInfo(int array) { return Create(ErrorInfoKind.Info, 47, TargetType.Array, array); }

        /// <summary>
        /// The same error or info, as its recovery.
        /// </summary>
        public ValbetiaErrorStructDetail CreateRecovery()
        {
            // MemberwiseClone is a shallow copy. The original keeps its own errorRecovery value,
            // and any reference-type fields are shared by both objects.
            ValbetiaErrorStructDetail recovery = (ValbetiaErrorStructDetail)MemberwiseClone();
            recovery.errorRecovery = true;
            return recovery;
        }

        private static ValbetiaErrorStructDetail Create(ErrorInfoKind kind, int code, TargetType targetType, int target)
        {
            // The kind is narrowed to a byte for the constructor. Target type and target are set
            // afterwards, so a constructor default for them is always replaced.
            ValbetiaErrorStructDetail detail = new ValbetiaErrorStructDetail(code, (byte)kind);
            detail.targetType = targetType;
            detail.target = target;
            return detail;
        }
    }
}
