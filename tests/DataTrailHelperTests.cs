/*
 * Tests that DataTrailHelper.ToDataTrail lists an object's properties as entries in declaration
 * order, leaving out empty or zero values of the kinds flagged in OmitType.
 */
using System;
using System.Linq;
using GalraNo.iFX.Client.Audit;
using Xunit;

public class DataTrailHelperTests
{
    public enum Kind
    {
        None,
        Other
    }

    public class Record
    {
        public string Name { get; set; }

        public string Empty { get; set; }

        public int Zero { get; set; }

        public decimal Amount { get; set; }

        public Guid Id { get; set; }

        public DateTime When { get; set; }

        public Kind Kind { get; set; }

        public bool Flag { get; set; }
    }

    [Fact]
    public void OmitsEmptyStringsAndTheFlaggedZeroValues()
    {
        var record = new Record { Name = "Ann", Empty = string.Empty, Amount = 0.00m, Flag = true };
        string[] all = DataTrailHelper.ToDataTrail(record, OmitType.StringType).Select(d => d.FieldName).ToArray();
        // With StringType alone, the empty string drops out, while the zero int, empty Guid and
        // default DateTime stay. Flag does not appear even though it is true.
        Assert.Equal(new[] { "Name", "Zero", "Amount", "Id", "When", "Kind" }, all);

        OmitType zeros = OmitType.NumericType | OmitType.GuidType | OmitType.DateTimeType;
        var trail = DataTrailHelper.ToDataTrail(record, zeros);
        // With the numeric, Guid and DateTime flags, Zero, Id and When drop out, but Amount of
        // 0.00m stays. The enum's NewValue is its name, "None". Empty is absent here too, although
        // StringType is not set.
        Assert.Equal(new[] { "Name", "Amount", "Kind" }, trail.Select(d => d.FieldName).ToArray());
        Assert.Equal("None", trail.Last().NewValue);
    }
}
