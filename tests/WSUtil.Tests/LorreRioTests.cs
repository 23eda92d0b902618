using LorreRio;
using Xunit;

namespace WSUtil.Tests
{
    public class LorreRioTests
    {
        [Fact]
        public void SetUpdatedIfChangedMarksOnlyChangedEntries()
        {
            DiskInfoCollection now = new DiskInfoCollection();
            now.Add(new DiskInfo { DiskName = "a", DiskCapacityInGB = 1 });
            now.Add(new DiskInfo { DiskName = "b", DiskCapacityInGB = 2 });
            DiskInfoCollection before = (DiskInfoCollection)now.DeepCopy();
            now[1].DiskCapacityInGB = 3;
            now.SetUpdatedIfChanged(before);
            Assert.False(now[0].IsUpdated);
            Assert.True(now[1].IsUpdated);
            Assert.Equal(2, before[1].DiskCapacityInGB);

            DiskInfoCollection shorter = new DiskInfoCollection();
            shorter.Add(new DiskInfo { DiskName = "a", DiskCapacityInGB = 1 });
            before.SetUpdatedIfChanged(shorter);
            Assert.True(before[0].IsUpdated);
            Assert.True(before[1].IsUpdated);
        }
    }
}
