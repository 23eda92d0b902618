/*
 * Gathers system, temperature, PSU, fan, network and disk snapshots, each carrying its own
 * IsUpdated flag. The NasInfo IsUpdated property only reads those flags. SetAllUpdated and
 * SetAllUnUpdated overwrite every flag, while SetUpdatedIfChanged only raises flags for parts that
 * differ from another snapshot, so stale flags stay set unless SetAllUnUpdated runs first. Clone
 * returns the DeepCopy result cast to NasInfo.
 */
using System;

namespace LorreRio
{
	/// <summary>
	/// ZenriTec が集めて Dashboard に送る NAS の情報。
	/// 各部分は IsUpdated を持ち、前回送った内容と比べて変わった部分だけが IsUpdated = true になる。
	/// </summary>
	[Serializable]
	public class NasInfo
	{
		public SystemInfo SystemInfo = new SystemInfo();
		public TemperatureInfo TemperatureInfo = new TemperatureInfo();
		public PsuInfo PsuInfo = new PsuInfo();
		public FanInfoCollection FanInfoCollection = new FanInfoCollection();
		public NetworkInfoCollection NetworkInfoCollection = new NetworkInfoCollection();
		public DiskInfoCollection DiskInfoCollection = new DiskInfoCollection();

		/// <summary>
		/// true when any part is flagged as updated.
		/// </summary>
		public bool IsUpdated
		{
			get
			{
				// Evaluation stops at the first true part, and an empty collection contributes
				// false.
				return SystemInfo.IsUpdated || TemperatureInfo.IsUpdated || PsuInfo.IsUpdated
					|| FanInfoCollection.Items.Exists(i => i.IsUpdated)
					|| NetworkInfoCollection.Items.Exists(i => i.IsUpdated)
					|| DiskInfoCollection.Items.Exists(i => i.IsUpdated);
			}
		}

		public NasInfo Clone()
		{
			return (NasInfo)this.DeepCopy();
		}

		public void SetAllUpdated()
		{
			SetAll(true);
		}

		public void SetAllUnUpdated()
		{
			SetAll(false);
		}

		/// <summary>
		/// Only items present at call time are touched; items added later keep their own flag,
		/// which defaults to false.
		/// </summary>
		private void SetAll(bool updated)
		{
			SystemInfo.IsUpdated = updated;
			TemperatureInfo.IsUpdated = updated;
			PsuInfo.IsUpdated = updated;
			FanInfoCollection.Items.ForEach(i => i.IsUpdated = updated);
			NetworkInfoCollection.Items.ForEach(i => i.IsUpdated = updated);
			DiskInfoCollection.Items.ForEach(i => i.IsUpdated = updated);
		}

		/// <summary>
		/// Flags every part that differs from the same part of other. Like DiskInfoCollection,
		/// flags are only set here, never cleared.
		/// </summary>
		public void SetUpdatedIfChanged(NasInfo other)
		{
			// Each part is compared field by field through its InfoEquals, which ignores
			// IsUpdated.
			if (!SystemInfo.InfoEquals(other.SystemInfo))
			{
				SystemInfo.IsUpdated = true;
			}
			if (!TemperatureInfo.InfoEquals(other.TemperatureInfo))
			{
				TemperatureInfo.IsUpdated = true;
			}
			if (!PsuInfo.InfoEquals(other.PsuInfo))
			{
				PsuInfo.IsUpdated = true;
			}
			FanInfoCollection.SetUpdatedIfChanged(other.FanInfoCollection);
			NetworkInfoCollection.SetUpdatedIfChanged(other.NetworkInfoCollection);
			DiskInfoCollection.SetUpdatedIfChanged(other.DiskInfoCollection);
		}
	}

	[Serializable]
	public class SystemInfo
	{
		public bool IsUpdated { get; set; }
		public string ProductName { get; set; }
		public string ComputerName { get; set; }
		public string DomainName { get; set; }
		public string OsName { get; set; }
		public string OsVersion { get; set; }
		public string OsCSDVersion { get; set; }

		public bool InfoEquals(SystemInfo other)
		{
			// String == compares values, so two null names are equal but null and "" are not.
			return ProductName == other.ProductName
				&& ComputerName == other.ComputerName
				&& DomainName == other.DomainName
				&& OsName == other.OsName
				&& OsVersion == other.OsVersion
				&& OsCSDVersion == other.OsCSDVersion;
		}
	}

	[Serializable]
	public class TemperatureInfo
	{
		public bool IsUpdated { get; set; }
		public int SystemTemperature { get; set; }
		public SystemStatus SystemTemperatureStatus { get; set; }
		public int CpuTemperature { get; set; }
		public SystemStatus CpuTemperatureStatus { get; set; }

		/// <summary>
		/// Both temperatures and both statuses must match exactly, so a one-degree change flags the
		/// part.
		/// </summary>
		public bool InfoEquals(TemperatureInfo other)
		{
			return SystemTemperature == other.SystemTemperature
				&& SystemTemperatureStatus == other.SystemTemperatureStatus
				&& CpuTemperature == other.CpuTemperature
				&& CpuTemperatureStatus == other.CpuTemperatureStatus;
		}
	}

	[Serializable]
	public class PsuInfo
	{
		public bool IsUpdated { get; set; }
		public SystemStatus PsuStatus { get; set; }

		public bool InfoEquals(PsuInfo other)
		{
			return PsuStatus == other.PsuStatus;
		}
	}
}
