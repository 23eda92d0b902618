/*
 * Declares a COM-visible, dispatch-only interface through which a caller retrieves error text and
 * submits error notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace RsyncModule
{
    /// <summary>
    /// The fixed GUID gives COM clients a stable identity; IDispatch means they call members by
    /// name through late binding.
    /// </summary>
    [Guid("64C67D73-97FE-43dc-98CF-AC18254937C6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRalneVia
    {
        string GetAcpError();

        /// <summary>
        /// ERROR NOTIFICATION
        /// </summary>
        bool NotificationError(int ei, byte code, int targetType, int target, bool errorRecovery, string occurrenceDateTime);
    }
}
