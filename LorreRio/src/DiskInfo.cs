using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreRio
{
	[Serializable]
	public class DiskInfoCollection
	{
		public int Count
		{
			get
			{
				return Items.Count;
			}
		}

		public DiskInfo this[int index]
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

		public List<DiskInfo> Items = new List<DiskInfo>();

		public void Add(DiskInfo item)
		{
			Items.Add(item);
		}

		/// <summary>
		/// Marks this list's entries as updated by comparing each one to the entry at the same
		/// index in other. Flags are only ever set here, never cleared, so callers reset IsUpdated
		/// before a new reading. A null other throws.
		/// </summary>
		public void SetUpdatedIfChanged(DiskInfoCollection other)
		{
			// When the counts differ, every entry is flagged, whatever its contents.
			if(Items.Count != other.Count)
			{
				// リストの数が違っていても setter で作り直したことにする
				for (int i = 0; i < Items.Count; i++)
				{
					this[i].IsUpdated = true;
				}
			}

			// リストの各コンポーネントを比較し。
			for (int i = 0; i < Items.Count; i++)
			{
				// Entries past the end of a shorter other count as changed; extra entries in other
				// are ignored.
				if(i >= other.Count || !this[i].InfoEquals(other[i]))
				{
					// もし違っていたら IsUpdated = true にする
					this[i].IsUpdated = true;
				}
			}
		}

	}

	[Serializable]
	public class DiskInfo
	{
		/// <summary>
		/// この DiskInfo が前回と比べて更新されているかどうか
		/// 更新されている時は true, されていないときは false
		/// </summary>
		public bool IsUpdated { get; set; }

		/// <summary>
		/// Disk のステータス
		/// </summary>
		public SystemStatus DiskStatus { get; set; }

		/// <summary>
		/// Declares whether this disk is connected to the system.
		/// </summary>
		public bool DiskConnected { get; set; }

		/// <summary>
		/// Declares whether this disk is powered on.
		/// </summary>
		public bool DiskPowerOn { get; set; }

		/// <summary>
		/// Declares whether this disk is system disk.
		/// </summary>
		public bool SystemDrive { get; set; }

		/// <summary>
		/// Name of the disk.
		/// </summary>
		public string DiskName { get; set; }

		/// <summary>
		/// Capacity of this disk in GB.
		/// </summary>
		public double DiskCapacityInGB { get; set; }

		/// <summary>
		/// Size of blocks on this disk.
		/// </summary>
		public uint DiskSectorSize { get; set; }

		/// <summary>
		/// Compares every field but IsUpdated, so the flag itself never makes two readings differ.
		/// Capacity is compared exactly as a double.
		/// </summary>
		public bool InfoEquals(DiskInfo other)
		{
			return DiskStatus == other.DiskStatus
				&& DiskConnected == other.DiskConnected
				&& DiskPowerOn == other.DiskPowerOn
				&& SystemDrive == other.SystemDrive
				&& DiskName == other.DiskName
				&& DiskSectorSize == other.DiskSectorSize
				&& DiskCapacityInGB == other.DiskCapacityInGB;
		}
	}
}
