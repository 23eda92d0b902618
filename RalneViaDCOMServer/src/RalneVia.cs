/*
 * Exposes two methods to remote COM clients and relays each one over a named pipe under the
 * identity "RALNEVIA". Each call builds its own pipe client, and no state is kept between calls.
 * GetAcpError passes the pipe's reply back as it is. NotificationError turns its COM-friendly
 * arguments into typed values and sends them as one serializable error detail object.
 */
using System;
using System.Runtime.InteropServices;

using LorreRio;
using ValbetiaErrorStructLibrary;

//-------------------------------------------------------------
// 説明
//-------------------------------------------------------------

// バッファコントローラをDCOM対応させるラッパ

//-------------------------------------------------------------
// GUID(自分で生成しました)
//-------------------------------------------------------------
[
ComVisible(true),
Guid("C1009727-1EAF-4E44-9ACB-6A17D5D144DB"),
ClassInterface(ClassInterfaceType.None)
]

//-------------------------------------------------------------
// 本体
//-------------------------------------------------------------

public class RalneVia : IRalneVia
{
    //--------------------------------------------------------
    // 送出
    public string GetAcpError()
    {
        // 名前付きパイプを介してルートデクラに伝える。
        ValbetiaNamedPipeClient client = new ValbetiaNamedPipeClient();
        // Forwards the request over the named pipe under the "RALNEVIA" identity and returns
        // the reply unchanged.
        return client.ACP_Requet("RALNEVIA");
    }

    //--------------------------------------------------------
    // 通知
    public bool NotificationError(int ei, byte code, int targetType, int target, bool errorRecovery, string occurrenceDateTime)
    {
        // パラメータをうまいこと変換する。
        Console.Write("ei:{0}\n", ei);
        Console.Write("code:{0}\n", code);
        Console.Write("targetType:{0}\n", targetType);
        Console.Write("target:{0}\n", target);
        Console.Write("errorRecovery:{0}\n", errorRecovery);
        Console.Write("occurrenceDateTime:{0}\n", occurrenceDateTime);

        // Enum.ToObject does not check whether the value is defined, so an int with no matching
        // TargetType member still becomes a TargetType value.
        TargetType tType = (TargetType)Enum.ToObject(typeof(TargetType), targetType);

        // The string must be exactly 14 digits: year, month, day, hour, minute and second.
        // Otherwise ParseExact throws FormatException, or ArgumentNullException on null, and the
        // exception goes back to the caller.
        DateTime occurDT = DateTime.ParseExact(
            occurrenceDateTime,
            "yyyyMMddHHmmss",
            System.Globalization.DateTimeFormatInfo.InvariantInfo,
            System.Globalization.DateTimeStyles.None);

        ValbetiaErrorStructDetailSerializable serializableObj = new ValbetiaErrorStructDetailSerializable(ei, code, tType, target, errorRecovery, occurDT);

        // 名前付きパイプを介してルートデクラに伝える。
        ValbetiaNamedPipeClient client = new ValbetiaNamedPipeClient();
        client.EINotification(serializableObj, "RALNEVIA");

        // True is returned whenever the send finishes without throwing, and no path here returns
        // false.
        return true;    // 通信正常範囲
    }
}

//-------------------------------------------------------------
// COMインターフェース
//-------------------------------------------------------------
[
ComVisible(true),
Guid("64C67D73-97FE-43dc-98CF-AC18254937C6")
]
public interface IRalneVia
{
    string GetAcpError();
    /// <summary>
    /// COM callers see only this interface because the class uses ClassInterfaceType.None, so any
    /// signature change must be made here and in RalneVia.
    /// </summary>
    bool NotificationError(int ei, byte code, int targetType, int target, bool errorRecovery, string occurrenceDateTime);
}
