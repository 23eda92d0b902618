using System;

namespace ValbetiaErrorStructLibrary
{
    /// <summary>
    /// Kind of a notification: an error (E), an info (I), or the start-up entry of the action list.
    /// Crosses the pipe and COM as its integer value.
    /// </summary>
    public enum ErrorInfoKind : byte
    {
        Error = 0,
        Info,
        StartUp,
    }

    /// <summary>
    /// What the target number of a notification counts (1-based): a disk bay or an array.
    /// </summary>
    public enum TargetType
    {
        None = 0,
        Hdd,
        Array,
    }

    /// <summary>
    /// One error or info, or its recovery. The factories for the ones ZenriTec raises live in
    /// their own file of this partial class.
    /// </summary>
    public partial class ValbetiaErrorStructDetail
    {
        public int code;
        public byte kind;
        public TargetType targetType = TargetType.None;
        public int target;
        public bool errorRecovery;
        public DateTime occurrenceDateTime = DateTime.Now;

        public ValbetiaErrorStructDetail(int code, byte kind)
        {
            this.code = code;
            this.kind = kind;
        }

        /// <summary>
        /// Names the error as the action list and the last-error query show it, e.g. "E30 HDD1", "I12 Array1".
        /// </summary>
        public override string ToString()
        {
            string name = (kind == (byte)ErrorInfoKind.Info ? "I" : "E") + code.ToString("00");
            return targetType == TargetType.None ? name : name + " " + (targetType == TargetType.Hdd ? "HDD" : "Array") + target;
        }
    }

    /// <summary>
    /// The form of a notification that crosses the "RALNEVIA" pipe; ei is the ErrorInfoKind.
    /// </summary>
    [Serializable]
    public class ValbetiaErrorStructDetailSerializable
    {
        public int ei;
        public byte code;
        public TargetType targetType;
        public int target;
        public bool errorRecovery;
        public DateTime occurrenceDateTime;

        public ValbetiaErrorStructDetailSerializable(ValbetiaErrorStructDetail detail)
            : this(detail.kind, (byte)detail.code, detail.targetType, detail.target, detail.errorRecovery, detail.occurrenceDateTime)
        {
        }

        public ValbetiaErrorStructDetailSerializable(int ei, byte code, TargetType targetType, int target, bool errorRecovery, DateTime occurrenceDateTime)
        {
            this.ei = ei;
            this.code = code;
            this.targetType = targetType;
            this.target = target;
            this.errorRecovery = errorRecovery;
            this.occurrenceDateTime = occurrenceDateTime;
        }

        public ValbetiaErrorStructDetail ToDetail()
        {
            ValbetiaErrorStructDetail detail = new ValbetiaErrorStructDetail(code, (byte)ei);
            detail.targetType = targetType;
            detail.target = target;
            detail.errorRecovery = errorRecovery;
            detail.occurrenceDateTime = occurrenceDateTime;
            return detail;
        }
    }
}
