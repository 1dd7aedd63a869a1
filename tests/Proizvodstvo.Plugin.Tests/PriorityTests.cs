using Proizvodstvo.Plugin.Server;
using Xunit;

public class PriorityTests
{
    [Fact]
    public void VisualPriorityCodesPackAndReadBack()
    {
        Assert.Equal(100150200, ProizvodstvoServerHandler.GetRealPrioretet("123"));
        Assert.Equal("123", ProizvodstvoServerHandler.GetVisualPrioretet(100150200, false));
        // a shorter code keeps its digits right-aligned: order/batch, order
        Assert.Equal("45", ProizvodstvoServerHandler.GetVisualPrioretet(ProizvodstvoServerHandler.GetRealPrioretet("45"), false));
        Assert.Equal("-45", ProizvodstvoServerHandler.GetVisualPrioretet(ProizvodstvoServerHandler.GetRealPrioretet("45"), true));
        Assert.Equal("7", ProizvodstvoServerHandler.GetVisualPrioretet(ProizvodstvoServerHandler.GetRealPrioretet("7"), false));
    }
}
