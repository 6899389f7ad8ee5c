using System.Drawing;
using System.Windows.Forms;
using DrawControl;
using Xunit;

namespace DrawControl.Tests
{
	public class HostTests
	{
		[Fact]
		public void WhiteboardPaintsShapesAndScrollFollowsThem()
		{
			using (Host host = new Host())
			{
				host.Draw(Canvas.UtilType.Rectangle, 10, 10, 600, 500);
				host.Pump();
				Assert.Equal(1, host.Shapes.Count);
				Assert.True(host.Panel.AutoScrollMinSize.Width >= 600);
				Assert.NotNull(host.Canvas.Region);
			}
		}
	}
}
