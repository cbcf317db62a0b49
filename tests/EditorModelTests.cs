/*
 * Two round trips through the project file. Each test writes a file under the sandbox root with
 * PrivitixWriter, and only after the writer's using block has ended does it open the file with
 * PrivitixReader and check what the holders return. The first test covers the header values, the
 * shapes section and a commands section that holds an extra-shapes section. The second covers the
 * typed payloads that geometries and parameter holders write inside one command. Every section and
 * every shape or command is opened and closed by a matching start and end call.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Editor.Shapes;
using Garsatra.Files;
using Xunit;

namespace Garsatra.Tests
{
	/// The project file, as far as it loads without WPF. Shapes are DrawingVisuals and every
	/// command names them in InnerWriteToXML, so neither loads under Mono: the file is written
	/// with the writer calls the shapes and commands make and read back with the holders they read.
	public class EditorModelTests
	{
		/// <summary>
		/// Touching Sandbox runs its static constructor, which redirects the per-user folders
		/// before any program class reads them.
		/// </summary>
		static EditorModelTests() { Sandbox.Init(); }

		static Rect R(double x, double y, double w, double h) { return new Rect(x, y, w, h); }

		[Fact]
		public void ProjectFileIsWrittenAndReadBack()
		{
			// Each test writes its own file name, so the two tests never read each other's output.
			string path = Path.Combine(Sandbox.Root, "project.privitix");
			using (var writer = new PrivitixWriter(path))
			{
				writer.WriteTitle("Title <1>");
				// The viewport is written as two corners and read back as a Rect: from (10, 20) to
				// (310.5, 220.25) gives width 300.5 and height 200.25, the rectangle checked
				// below.
				writer.WriteViewport(new Point(10, 20), new Point(310.5, 220.25));
				writer.WriteSize(new Size(600, 400));
				// The two arguments come back from GetMaxShapeIDAndZOrder as max shape ID 4 and
				// max Z order 9.
				writer.StartShapesSection(4, 9);
				// The argument order differs from the section call: 9 comes back as the shape's Z
				// order and 4 as its ID.
				writer.StartWriteShape("Pen", 9, 4);
				writer.WritePoint("P", new Point(1, 2));
				// The reader gives 3.1235 for 3.12345, so the assertion expects coordinates kept
				// to four decimals.
				writer.WritePoint("P", new Point(3.12345, 4));
				// The carriage return inside the text must survive the round trip; it is checked
				// against GetText below.
				writer.WriteTextIn64("Content", "two\rlines");
				writer.EndWriteShape();
				writer.EndShapesSection();

				// Read back as max command ID 12 and command index 1.
				writer.StartCommandsSection(12, 1);
				// Commands are stored in any order and read back by id.
				writer.StartCommandWrite("Resize", 12);
				writer.WritePoint("Old", new Point(300, 200));
				writer.WritePoint("New", new Point(600, 400));
				writer.EndCommandWrite();
				// The reader reports this command's name as "Crop".
				writer.StartCommandWrite(Command.CropCommand, 11);
				writer.WriteRectangle("Old", R(0, 0, 640, 480));
				writer.WriteRectangle("New", R(10, 20, 300.5, 200.25));
				writer.EndCommandWrite();
				// The extra-shapes section sits inside the commands section, before
				// EndCommandsSection, and is read back through EnumerateExtraShapes.
				writer.StartExtraShapesSection();
				writer.StartWriteShape("Line", 0, 2);
				writer.EndWriteShape();
				writer.EndExtraShapesSection();
				writer.EndCommandsSection();
			}

			var reader = new PrivitixReader(path);
			Assert.Equal("Title <1>", reader.GetTitle());
			Assert.Equal(R(10, 20, 300.5, 200.25), reader.GetViewport());
			double w, h;
			// GetSize reports success through its return value and hands the size back through the
			// out parameters.
			Assert.True(reader.GetSize(out w, out h));
			Assert.Equal(600, w);
			uint maxId;
			ulong maxZ;
			reader.GetMaxShapeIDAndZOrder(out maxId, out maxZ);
			Assert.Equal(4u, maxId);
			Assert.Equal(9ul, maxZ);

			ShapeHolder pen = reader.EnumerateShapes().Single();
			Assert.Equal("Pen", pen.GetName());
			Assert.Equal(4u, pen.GetID());
			Assert.Equal(9ul, pen.GetZOrder());
			Assert.Equal(new[] { new Point(1, 2), new Point(3.1235, 4) }, pen.GetListOfPoints("P"));
			Assert.Equal("two\rlines", pen.GetText("Content"));
			Assert.Equal("Line", reader.EnumerateExtraShapes().Single().GetName());

			Assert.True(reader.HasCommandsSection());
			Assert.Equal(12ul, reader.GetMaxCommandID());
			Assert.Equal(1, reader.GetCommandIndex());
			var commands = reader.EnumerateCommands().ToList();
			// Crop (id 11) comes first and Resize (id 12) second, the reverse of the order they
			// were written in.
			Assert.Equal(new[] { "Crop", "Resize" }, commands.Select(c => c.GetCommandName()));
			Assert.Equal(11ul, commands[0].GetCommandID());
			Assert.Equal(R(10, 20, 300.5, 200.25), commands[0].GetRect("New"));
			// Points and rectangles stored in a command have separate getters:
			// GetPointFromFirstLevel and GetRect.
			Assert.Equal(new Point(600, 400), commands[1].GetPointFromFirstLevel("New"));
		}

		[Fact]
		public void GeometriesAndParametersKeepTheirKind()
		{
			string path = Path.Combine(Sandbox.Root, "payload.privitix");
			using (var writer = new PrivitixWriter(path))
			{
				// Only one command is written, which is why Single can be used when reading it
				// back.
				writer.StartCommandsSection(1, 1);
				writer.StartCommandWrite(Command.GeomChangedCommand, 1);
				// Each payload is written under its own key, and GetShapeGeometry returns an
				// object of the same geometry type for that key, as the casts below require.
				new LineGeometry { startPoint = new Point(1, 2), endPoint = new Point(3, 4) }.SaveToXML("Line", writer);
				// The corners come back ordered: NW (50, 10) and SE (20, 30) read back as NW (20,
				// 10) and SE (50, 30), so the x values swap while the y values were already in
				// order.
				new RectangleGeometry { NW = new Point(50, 10), SE = new Point(20, 30) }.SaveToXML("Rect", writer);
				new OvalGeometry { Xcenter = 5, Ycenter = 6, Xrad = 7, Yrad = 8 }.SaveToXML("Oval", writer);
				// The text "12.5" comes back as WidthValue and the number 6.25 as RealWidth.
				new ParameterHolder(ParameterHolder.Width, "12.5", 6.25).ToXML("Width", writer);
				new ParameterHolder(ParameterHolder.ShapeColor, "#FF00FF00", null).ToXML("Color", writer);
				new ParameterHolder(ParameterHolder.ShapeLineStyle, "Dashed", null).ToXML("Style", writer);
				new ParameterHolder(ParameterHolder.HasShadow, "False", null).ToXML("Shadow", writer);
				writer.EndCommandWrite();
				writer.EndCommandsSection();
			}

			CommandHolder holder = new PrivitixReader(path).EnumerateCommands().Single();
			var line = (LineGeometry)holder.GetShapeGeometry("Line");
			Assert.Equal(new Point(3, 4), line.endPoint);
			var rect = (RectangleGeometry)holder.GetShapeGeometry("Rect");
			Assert.Equal(new Point(20, 10), rect.NW);
			Assert.Equal(new Point(50, 30), rect.SE);
			var oval = (OvalGeometry)holder.GetShapeGeometry("Oval");
			Assert.Equal(8, oval.Yrad);

			ParameterHolder width = holder.GetParameterHolder("Width");
			Assert.Equal(ParameterHolder.Width, width.Name);
			Assert.Equal(12.5, width.WidthValue);
			Assert.Equal(6.25, width.RealWidth);
			Assert.Equal(ParameterHolder.ShapeColor, holder.GetParameterHolder("Color").Name);
			// For the line style the test checks the stored Value text; for the other parameters
			// it checks only the kind in Name.
			Assert.Equal("Dashed", holder.GetParameterHolder("Style").Value);
			Assert.Equal(ParameterHolder.HasShadow, holder.GetParameterHolder("Shadow").Name);
		}
	}
}
