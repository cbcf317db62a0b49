/*
 * ViewportVisualScaler moves through fixed zoom levels with ZoomPlus and ZoomMinus, stops at 4 and
 * 0.25, and raises VisualScaleChanged with each new scale. A BestScale that lies between two
 * levels becomes an extra stop along the way.
 */
using System.Collections.Generic;
using Garsatra.Editor.View.ProjectorComponents;
using Xunit;

namespace Garsatra.Tests
{
	public class EditorTests
	{
		static EditorTests() { Sandbox.Init(); }

		[Fact]
		public void ZoomStepsThroughTheFixedLevels()
		{
			var scaler = new ViewportVisualScaler();
			var seen = new List<double>();
			scaler.VisualScaleChanged += s => seen.Add(s);

			// These two steps raise the events 1.5 and then 2, the first two values recorded in
			// seen.
			scaler.ZoomPlus();
			scaler.ZoomPlus();
			Assert.Equal(2, scaler.VisualScale);
			// Ten presses in all end at 4, so further ZoomPlus calls stay at the top level.
			for (int i = 0; i < 8; i++)
				scaler.ZoomPlus();
			Assert.Equal(4, scaler.VisualScale);

			scaler.VisualScale = 1;
			scaler.ZoomMinus();
			Assert.Equal(0.75, scaler.VisualScale);
			for (int i = 0; i < 5; i++)
				scaler.ZoomMinus();
			Assert.Equal(0.25, scaler.VisualScale);
			Assert.Equal(new[] { 1.5, 2 }, seen.GetRange(0, 2));
		}

		[Fact]
		public void ZoomStopsAtTheBestFitOnTheWay()
		{
			var scaler = new ViewportVisualScaler();
			scaler.BestScale = 0.8;
			scaler.ZoomMinus();
			Assert.Equal(0.8, scaler.VisualScale);
			scaler.ZoomMinus();
			Assert.Equal(0.5, scaler.VisualScale);

			// From a level between two fixed ones, the nearest level is the starting point.
			scaler.VisualScale = 1.3;
			scaler.BestScale = 1.4;
			scaler.ZoomPlus();
			Assert.Equal(1.4, scaler.VisualScale);
			scaler.ZoomPlus();
			Assert.Equal(2, scaler.VisualScale);

			// ZoomToBest sets the scale straight to BestScale.
			scaler.ZoomToBest();
			Assert.Equal(1.4, scaler.VisualScale);
		}
	}
}
