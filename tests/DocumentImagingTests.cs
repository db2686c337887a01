using System;
using System.Linq;
using System.ServiceModel;
using GalraNo.DataAccess.ICS;
using Xunit;

[Collection("host")]
public class DocumentImagingTests
{
    private readonly Host host;

    public DocumentImagingTests(Host host)
    {
        this.host = host;
    }

    [Fact]
    public void AccessibleDocumentTypesNeedTheViewBitInThePractice()
    {
        // Group 1 has bit 2 for referrals; group 2's bits (1 and 5) lack it; group 3 is another practice.
        Guid[] types = host.Call<IRules, Guid[]>(Guid.NewGuid(), s => s.GetUserAccessibleDocTypes(7, "00001", "0001").ToArray());
        Assert.Equal(new[] { new Guid("aaaaaaaa-0000-0000-0000-000000000001") }, types);
        Assert.Throws<FaultException>(() => host.Call<IRules, Guid[]>(Guid.NewGuid(), s => s.GetUserAccessibleDocTypes(7, "00001", string.Empty).ToArray()));
    }
}
