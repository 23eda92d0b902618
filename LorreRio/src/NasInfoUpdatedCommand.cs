using System;
using System.IO.Pipes;
using System.Xml.Serialization;

namespace LorreRio
{
	/// <summary>
	/// ZenriTec から Dashboard へ NasInfo を送る。
	/// Dashboard が PipeName のサーバを開いて待ち、ZenriTec は接続して NasInfo を XML で書いて閉じる。
	/// </summary>
	public static class NasInfoUpdatedCommand
	{
		public const string PipeName = "ZenriTecNasInfoUpdated";
		const int ConnectTimeout = 1000;

		/// <summary>
		/// false when no dashboard is listening or the write fails.
		/// </summary>
		public static bool Send(NasInfo info)
		{
			try
			{
				using (NamedPipeClientStream client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
				{
					client.Connect(ConnectTimeout);
					new XmlSerializer(typeof(NasInfo)).Serialize(client, info);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
