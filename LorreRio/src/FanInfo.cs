/*
 * Fan readings with change tracking. SetUpdatedIfChanged compares against a previous snapshot by
 * index: it flags every item when the counts differ, and otherwise only the items whose status or
 * speed changed. It never clears a flag, and because InfoEquals ignores IsUpdated, the flag itself
 * never counts as a change.
 */
using System;
using System.Collections.Generic;

namespace LorreRio
{
	[Serializable]
	public class FanInfoCollection
	{
		public int Count
		{
			get
			{
				return Items.Count;
			}
		}

		public FanInfo this[int index]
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

		public List<FanInfo> Items = new List<FanInfo>();

		public void Add(FanInfo item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// DiskInfoCollection.SetUpdatedIfChanged と同じ規則で比較する。
		/// </summary>
		public void SetUpdatedIfChanged(FanInfoCollection other)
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
	public class FanInfo
	{
		/// <summary>
		/// この FanInfo が前回と比べて更新されているかどうか
		/// </summary>
		public bool IsUpdated { get; set; }

		/// <summary>
		/// Fan のステータス
		/// </summary>
		public SystemStatus FanStatus { get; set; }

		/// <summary>
		/// Fan speed in rpm.
		/// </summary>
		public int FanSpeed { get; set; }

		public bool InfoEquals(FanInfo other)
		{
			return FanStatus == other.FanStatus
				&& FanSpeed == other.FanSpeed;
		}
	}
}
