using System.Xml.Serialization;

namespace LorreRio
{
	/// <summary>
	/// Dashboard API がサポートするコマンドの種類。
	/// 通信を順序立てて行うので、これとリクエストだけでプロセス間通信をやる。
	/// </summary>
	public enum DashboardCommandType
	{
		/// <summary>
		/// なんもしない。
		/// 定義はないけど、とりあえずおいておく。
		/// </summary>
		None = 0,
		/// <summary>
		/// 初期化処理を行う。
		/// 定義はないけど、とりあえずおいておく。
		/// </summary>
		Init = 1,
		/// <summary>
		/// 終了処理を行う。
		/// 定義はないけどとりあえずおいておく。
		/// </summary>
		Terminate = 2,
		Start = Init,
		End = Terminate,
	} // end public enum DashboardCommandType

	/// <summary>
	/// Unknown is 0, so a status that was never set reads as Unknown; Normal is 1 and Error is 2.
	/// </summary>
	public enum SystemStatus
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// System is normal.
		/// </summary>
		Normal,
		Warn = Normal,

		/// <summary>
		/// System caused an error.
		/// </summary>
		Error
	} // end public enum SystemStatus
}
