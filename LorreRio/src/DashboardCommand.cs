using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace LorreRio
{
	/// <summary>
	/// Dashboard から ZenriTec へのコマンド。
	/// Dashboard は PipeName に接続し、コマンド名 (DashboardCommandType の名前) を 1 行書いて閉じる。
	/// </summary>
	public static class DashboardCommand
	{
		public const string PipeName = "ZenriTecDashboardCommand";

		/// <summary>
		/// ZenriTec 側のサーバ。1 接続ずつ受け、Receive の後で再び待つ。
		/// </summary>
		public static NamedPipeServerStream CreatePipeServerStream()
		{
			return new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
		}

		/// <summary>
		/// Reads one command from a connected stream and disconnects it, so the caller can wait on
		/// the same stream again. An unknown name reads as None.
		/// </summary>
		public static DashboardCommandType Receive(NamedPipeServerStream stream)
		{
			try
			{
				string line;
				using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, false, 256, true))
				{
					line = reader.ReadLine();
				}
				DashboardCommandType type;
				if (line == null || !Enum.TryParse(line.Trim(), true, out type))
				{
					return DashboardCommandType.None;
				}
				return type;
			}
			finally
			{
				stream.Disconnect();
			}
		}
	}
}
