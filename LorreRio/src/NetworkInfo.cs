/*
 * Per-interface network readings, compared with the same index-by-index rule as the fan
 * collection. A count change flags every item, otherwise only differing items are flagged, and no
 * flag is ever cleared here.
 */
using System;
using System.Collections.Generic;

namespace LorreRio
{
	[Serializable]
	public class NetworkInfoCollection
	{
		public int Count
		{
			get
			{
				return Items.Count;
			}
		}

		public NetworkInfo this[int index]
		{
			get
			{
				return Items[index];
			}
			set
			{
				Items[index] = value;
			}
		}

		public List<NetworkInfo> Items = new List<NetworkInfo>();

		public void Add(NetworkInfo item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// DiskInfoCollection.SetUpdatedIfChanged と同じ規則で比較する。
		/// </summary>
		public void SetUpdatedIfChanged(NetworkInfoCollection other)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items.Count != other.Count || !this[i].InfoEquals(other[i]))
				{
					this[i].IsUpdated = true;
				}
			}
		}
	}

	[Serializable]
	public class NetworkInfo
	{
		/// <summary>
		/// この NetworkInfo が前回と比べて更新されているかどうか
		/// </summary>
		public bool IsUpdated { get; set; }

		/// <summary>
		/// Declares whether the link of this interface is up.
		/// </summary>
		public bool NetworkLinked { get; set; }

		public string ConnectionName { get; set; }
		public string IpAddress { get; set; }
		public string SubnetAddress { get; set; }
		public string DefaultGateway { get; set; }

		/// <summary>
		/// Link state and the four address strings are compared by value, so a changed gateway
		/// alone is enough to flag the interface.
		/// </summary>
		public bool InfoEquals(NetworkInfo other)
		{
			return NetworkLinked == other.NetworkLinked
				&& ConnectionName == other.ConnectionName
				&& IpAddress == other.IpAddress
				&& SubnetAddress == other.SubnetAddress
				&& DefaultGateway == other.DefaultGateway;
		}
	}
}
