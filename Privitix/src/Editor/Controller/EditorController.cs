/*
 * Routes the editor's mouse and keyboard input to whichever InputState is current: raw mouse
 * events go through a MouseController, and its click and drag events are forwarded with the
 * modifier keys held at that moment. Tool methods swap that state, and they keep the cursor,
 * ShapeIndex and the shape-creation settings in step. The controller keeps the active
 * ShapeParameters, re-raises their change notifications and records commands in a CommandHistory
 * for undo and redo. It also loads and saves the frame, shapes and commands through the reader and
 * writer. The public projector and frame fields are assigned from outside and must be set before
 * the members that use them are called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Garsatra.AppSettings;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Analytics;
using Garsatra.Editor.Controller.Factories;
using Garsatra.Editor.Controller.InputStates;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.View.Components;
using CursorType = Garsatra.Editor.View.Components.CursorType;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Files;
using Garsatra.GoogleAnalytics;
using Garsatra.Logs;

namespace Garsatra.Editor.Controller
{
	public class EditorController: INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Read from the settings once, when the controller is created; later changes through
		/// IsShadowToPicture only update this field.
		/// </summary>
		private bool addShadow = SettingsManager.Instance.Editor_AddShadowToPicture;
		
		/// <summary>
		/// Signature of PopupClose. SetShape passes false, while crop, resize and parameter changes
		/// pass true, which is also the default.
		/// </summary>
		public delegate void PopupsCloser(bool closeHints);

		private delegate void ShapeSetter();

		public delegate void ShapeStateSetter();
		
		/// <summary>
		/// Snapshots saved by PushNewParameters and restored last-in, first-out by PopParameters.
		/// </summary>
		private Stack<ShapeParameters> paramStack = new Stack<ShapeParameters>();
		/// <summary>
		/// Starts at 4, the arrow tool's index, but the constructor replaces it through one of the
		/// SetX tool methods. Crop uses 10 and resize uses -1.
		/// </summary>
		private int shapeIndex = 4;
		public ShapeParameters shapeParameters;
		public CursorShape cursorShape;
		/// <summary>
		/// The last id handed out. It starts at 0, so the first NextIDForShape read returns 1.
		/// </summary>
		private uint idForShape = 0;

		public DrawingStage readyStage;
		public GlowStage glowLayer;
		public MarkersLayer markersLayer;

		public Projector projector;
		public Frame frame;
		public ShapeParameters lastParameters;

		/// <summary>
		/// Set only by SetShape, together with needDragState and canBeDrawnInOneClick. Crop and
		/// resize leave all three unchanged.
		/// </summary>
		public InputStateFactory.ShapeCreator shapeCreator;

		public bool needDragState;
		public bool canBeDrawnInOneClick;

		/// <summary>
		/// Set by CreateInput before any other use, so each input handler below can call it without
		/// a null check.
		/// </summary>
		private InputState inputState;

		private MouseController mouseController;

		private CommandHistory history;

		private PrivitixReader reader;
		private PrivitixWriter writer;

		/// <summary>
		/// Gates AddCommandToHistory only. Loading uses history.DirectAddCommand, which bypasses
		/// it.
		/// </summary>
		private bool addToHistory = true;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		
		public uint NextIDForShape
		{
			// Pre-increment, so every read uses up an id: with idForShape at 5, a read returns 6
			// and leaves 6 stored.
			get { return ++idForShape;  }
		}
		
		public uint MaxShapeID
		{
			get { return idForShape; }
			// Loading sets this to the file's highest id so that later NextIDForShape reads
			// continue above it.
			set { idForShape = value; }
		}
		
		/// <summary>
		/// The order matters: CreateInput must run before any SetX call, because the InputState
		/// setter calls Exit on the existing state. LastUsedTool values 0 to 7 pick a tool, and any
		/// other value falls back to the pen.
		/// </summary>
		public EditorController()
		{
			cursorShape = new Garsatra.Editor.View.Components.CursorShape();
			cursorShape.CursorChanged += this.Handle_CursorChanged;
			
			CreateInput();
			
			shapeParameters = new ShapeParameters();
			shapeParameters.PropertyChanged += this.Handle_PropertyChanged;
			
			history = new CommandHistory(this);
			
			switch (SettingsManager.Instance.LastUsedTool)
			{
				case 0:
					SetPen();
					break;
				case 1:
					SetRect();
					break;
				case 2:
					SetLine();
					break;
				case 3:
					SetOval();
					break;
				case 4:
					SetArrow();
					break;
				case 5:
					SetText();
					break;
				case 6:
					SetBubble();
					break;
				case 7:
					SetBlur();
					break;
				default:
					SetPen();
					break;
			}
		}
		
		private void Handle_CursorChanged(object sender, EventArgs e)
		{
			// projector is assigned after construction, so cursor changes raised before then are
			// skipped here.
			if (projector != null)
			{
				projector.Cursor = cursorShape.CurrentCursor;
			}
		}
		
		public void Handle_CursorOnFigure(object sender, CursorChangeEventArgs e)
		{
			// When the current state allows it, the figure's cursor is shown while the pointer is
			// over a figure, and the tool cursor otherwise.
			if (inputState.CanChangeCursor())
			{
				projector.Cursor = e.isOnFigure ? e.cursorOnFigure : cursorShape.CurrentCursor;
			}
		}
		
		public double Width
		{
			get { return shapeParameters.Width; }
			set { shapeParameters.Width = value; }
		}
		
		public System.Windows.Media.Color ShapeColor
		{
			get { return shapeParameters.ShapeColor; }
			set { shapeParameters.ShapeColor = value; }
		}
		
		public LineStyle ShapeLineStyle
		{
			get { return shapeParameters.ShapeLineStyle; }
			set { shapeParameters.ShapeLineStyle = value; }
		}
		
		public bool HasShadow
		{
			get { return shapeParameters.HasShadow; }
			set {
				shapeParameters.HasShadow = value;
				
				GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("color_panel", "shadow", value ? "turn_on" : "turn_off");
			}
		}
		
		public bool IsShadowToPicture
		{
			get { return addShadow; }
			set {
				addShadow = value;
				// Redraws the projector so the shadow setting shows immediately; this throws if
				// projector has not been assigned yet.
				projector.InvalidateVisual();
				NotifyPropertyChanged("IsShadowToPicture");
				GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("editor", "shadow_to_image", value ? "turn_on" : "turn_off");
			}
		}
		
		public void PushNewParameters(ShapeParameters newParameters)
		{
			// Saves a clone of the current parameters before they are replaced.
			paramStack.Push(shapeParameters.Clone() as ShapeParameters);
			
			// The handler is moved from the old instance to the new one, so only the active
			// parameters drive the controller's notifications.
			shapeParameters.PropertyChanged -= this.Handle_PropertyChanged;
			
			shapeParameters = newParameters.Clone() as ShapeParameters;
			shapeParameters.PropertyChanged += this.Handle_PropertyChanged;
			
			// Re-raises every property so bindings and the cursor width pick up the new values.
			shapeParameters.NotifyAllChanged();
			
			lastParameters = (ShapeParameters)newParameters.Clone();
		}
		
		public void PopParameters()
		{
			// An empty stack makes this a no-op. Otherwise the popped snapshot itself becomes the
			// active instance.
			if (paramStack.Count > 0)
			{
				shapeParameters.PropertyChanged -= this.Handle_PropertyChanged;
				shapeParameters = paramStack.Pop();
				shapeParameters.PropertyChanged += this.Handle_PropertyChanged;
				shapeParameters.NotifyAllChanged();
			}
		}
		
		public int ShapeIndex
		{
			get { return shapeIndex; }
			set {
				shapeIndex = value;
				NotifyPropertyChanged("ShapeIndex");
			}
		}
		
		public void SetPen()
		{
			cursorShape.CurrentCursorType = CursorType.Round;
			// The pen is the only tool created with canOneClick true. Text, below, is the only one
			// with needDrag false.
			SetShape(0, InputStateFactory.CreatePenState, true, true);
		}
		
		public void SetRect()
		{
			cursorShape.CurrentCursorType = CursorType.Round;
			SetShape(1, InputStateFactory.CreateRectState, true, false);
		}
		
		public void SetLine()
		{
			cursorShape.CurrentCursorType = CursorType.Round;
			SetShape(2, InputStateFactory.CreateLineState, true, false);
		}
		
		public void SetOval()
		{
			cursorShape.CurrentCursorType = CursorType.Round;
			SetShape(3, InputStateFactory.CreateOvalState, true, false);
		}
		
		public void SetArrow()
		{
			cursorShape.CurrentCursorType = CursorType.Custom;
			SetShape(4, InputStateFactory.CreateArrowState, true, false);
		}
		
		public void SetText()
		{
			cursorShape.CurrentCursorType = CursorType.Text;
			SetShape(5, InputStateFactory.CreateTextState, false, false);
		}
		
		public void SetBubble()
		{
			cursorShape.CurrentCursorType = CursorType.Custom;
			SetShape(6, InputStateFactory.CreateBubbleState, true, false);
		}
		
		public void SetBlur()
		{
			cursorShape.CurrentCursorType = CursorType.Custom;
			SetShape(7, InputStateFactory.CreateBlurState, true, false);
		}
		
		/// <summary>
		/// Acts as a toggle. A second call commits the crop through FixCrop and returns to the
		/// ready state.
		/// </summary>
		public void SetCrop()
		{
			ForcePopupsClose(true);
			if (inputState is CropInputState)
			{
				(inputState as CropInputState).FixCrop();
				InputState = new ReadyInputState(this);
			}
			else
			{
				// The current state restores its saved shape before it is left.
				inputState.ForceRestoreSavedShape();
				// The state receives the previous ShapeIndex and cursor type, so these must be
				// read before they are overwritten on the next two lines.
				InputState = new CropInputState(this, ShapeIndex, cursorShape.CurrentCursorType);
				ShapeIndex = 10;
				cursorShape.CurrentCursorType = CursorType.Custom;
			}
		}
		
		/// <summary>
		/// Also a toggle, but leaving simply returns to the ready state without a commit step. The
		/// cursor becomes Custom in both branches.
		/// </summary>
		public void SetResize()
		{
			ForcePopupsClose(true);
			if (inputState is ResizeInputState)
			{
				InputState = new ReadyInputState(this);
			}
			else
			{
				inputState.ForceRestoreSavedShape();
				InputState = new ResizeInputState(this, ShapeIndex, cursorShape.CurrentCursorType);
				ShapeIndex = -1;
			}
			cursorShape.CurrentCursorType = CursorType.Custom;
		}
		
		/// <summary>
		/// Each drawing tool starts from a fresh ReadyInputState, which exits whatever state was
		/// active, and popups are closed with closeHints false.
		/// </summary>
		private void SetShape(int index, InputStateFactory.ShapeCreator creator, bool needDrag = true, bool canOneClick = false)
		{
			ForcePopupsClose(false);
			InputState = new ReadyInputState(this);
			ShapeIndex = index;
			shapeCreator = creator;
			needDragState = needDrag;
			canBeDrawnInOneClick = canOneClick;
		}
		
		public void SetDashed()
		{
			shapeParameters.ShapeLineStyle = LineStyle.Dashed;
			GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("color_panel", "drawing_type", "dashed");
		}
		
		public void SetSolid()
		{
			shapeParameters.ShapeLineStyle = LineStyle.Solid;
			GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("color_panel", "drawing_type", "solid");
		}
		
		public void SetColor(System.Windows.Media.Color color)
		{
			shapeParameters.ShapeColor = color;
			// Logs the colour as six hex digits; for example, R=255, G=128, B=0 gives "FF8000".
			GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("color_panel", "color", String.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B));
		}
		
		private void CreateInput()
		{
			inputState = new ReadyInputState(this);
			mouseController = new MouseController();
			mouseController.OnOnceClick += this.Handle_MCOnceClick;
			mouseController.OnDragStart += this.Handle_MCDragStart;
			mouseController.OnDragMove += this.Handle_MCDragMove;
			mouseController.OnDragEnd += this.Handle_MCDragEnd;
		}
		
		/// <summary>
		/// Write-only. The old state's Exit runs before the new state's Enter, and value must not
		/// be null.
		/// </summary>
		public InputState InputState
		{
			set {
				inputState.Exit();
				inputState = value;
				value.Enter();
			}
		}
		
		private void Handle_MCOnceClick(object sender, PointArgs e)
		{
			// Keyboard.Modifiers is read when the event arrives, not when the mouse button went
			// down.
			inputState.OnceClick(e.point, Keyboard.Modifiers);
		}
		
		private void Handle_MCDragStart(object sender, PointArgs e)
		{
			inputState.DragStart(e.point, Keyboard.Modifiers);
		}
		
		private void Handle_MCDragMove(object sender, PointArgs e)
		{
			inputState.DragMove(e.point, Keyboard.Modifiers);
		}
		
		private void Handle_MCDragEnd(object sender, PointArgs e)
		{
			inputState.DragEnd(e.point, Keyboard.Modifiers);
		}
		
		public void MouseDown(Point position, UIElement captureHolder, bool isLeftPressed, bool isRightPressed)
		{
			mouseController.MouseDown(position, captureHolder, isLeftPressed, isRightPressed);
		}
		
		public void MouseUp(Point position, UIElement captureHolder)
		{
			mouseController.MouseUp(position, captureHolder);
		}
		
		public void MouseMove(Point position)
		{
			mouseController.MouseMove(position);
		}
		
		public void InterruptDragging()
		{
			mouseController.InterruptDrag();
		}
		
		/// <summary>
		/// These Pass methods bypass the MouseController and let the caller supply the modifiers.
		/// </summary>
		public void PassDragStartToInput(Point position, ModifierKeys mods)
		{
			inputState.DragStart(position, mods);
		}
		
		public void PassClickOnceToInput(Point position, ModifierKeys mods)
		{
			inputState.OnceClick(position, mods);
		}
		
		public void PassDragMoveToInput(Point position, ModifierKeys mods)
		{
			inputState.DragMove(position, mods);
		}
		
		public void PassDragEndToInput(Point position, ModifierKeys mods)
		{
			inputState.DragEnd(position, mods);
		}
		
		public void KeyDown(Key key, ModifierKeys mods)
		{
			inputState.KeyDown(key, mods);
		}
		
		public void KeyUp(Key key, ModifierKeys mods)
		{
			inputState.KeyUp(key, mods);
		}
		
		public event PopupsCloser PopupClose;
		
		public void ForcePopupsClose(bool closeHints = true)
		{
			if (PopupClose != null)
			{
				PopupClose(closeHints);
			}
		}
		
		/// <summary>
		/// A Width change also resizes the cursor. Any change closes popups, including hints, and
		/// is re-raised under the same property name.
		/// </summary>
		void Handle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Width")
			{
				cursorShape.SetNewLength(shapeParameters.Width);
			}
			ForcePopupsClose();
			NotifyPropertyChanged(e.PropertyName);
		}
		
		public Size GetCurrentFrameSize()
		{
			// Relies on frame being assigned; there is no null check.
			return frame.FrameRealSize;
		}
		
		public void SetNewFrameSize(Size newSize)
		{
			frame.SetFinalNewRealSize(newSize);
		}
		
		public bool AddCommandToCommandHistory
		{
			set {
				addToHistory = value;
			}
		}
		
		/// <summary>
		/// When addToHistory is false, the command is dropped rather than queued.
		/// </summary>
		public void AddCommandToHistory(Command command)
		{
			if (addToHistory)
			{
				history.AddCommand(command);
			}
		}
		
		public void CloseInputState()
		{
			inputState.Close();
		}
		
		/// <summary>
		/// The current state is closed before the history changes, so nothing it has in progress
		/// overlaps the undo.
		/// </summary>
		public void Undo()
		{
			inputState.Close();
			history.Undo();
			AnalyticsCollector.EditorUndo("EditorController.Undo");
		}
		
		public void Redo()
		{
			inputState.Close();
			history.Redo();
		}
		
		public void ClearAll()
		{
			// After closing the current state, the controller returns to the ready state, and the
			// frame's DeleteAll receives this controller.
			inputState.Close();
			InputState = new ReadyInputState(this);
			frame.DeleteAll(this);
			AnalyticsCollector.EditorUndoAll("EditorController.ClearAll");
		}
		
		/// <summary>
		/// Unlike ClearAll, there is no Close call here; the setter's Exit runs on the old state,
		/// and then every command is undone.
		/// </summary>
		public void Wipe()
		{
			InputState = new ReadyInputState(this);
			history.UndoAll();
			AnalyticsCollector.EditorUndoAll("EditorController.Wipe");
		}
		
		public System.Windows.Media.Imaging.BitmapSource GetVisibleFrame()
		{
			// Switching to the ready state first runs the current state's Exit before the scene is
			// rendered.
			InputState = new ReadyInputState(this);
			return frame.DrawVisibleScene(IsShadowToPicture);
		}
		
		public void CloseState()
		{
			inputState.Close();
		}
		
		/// <summary>
		/// Any exception is logged and swallowed, so a partly read file leaves whatever had loaded
		/// by then. Shapes must be added before commands, because commands resolve shapes through
		/// shapesById.
		/// </summary>
		public void ReadFromFile(PrivitixReader theReader)
		{
			Dictionary<uint, Shape> shapesById = new Dictionary<uint, Shape>();
			
			try
			{
				reader = theReader;
				
				SetViewport();
				SetSize();
				SetShapeIDsAndMaxZOrder();
				AddShapes(ref shapesById);
				
				// Without a commands section, the existing history is not cleared.
				if (reader.HasCommandsSection())
				{
					ReadExtraShapes(ref shapesById);
					SetCommands(shapesById);
				}
			}
			catch (Exception e)
			{
				Logger.Instance.WriteExceptionToLog("EditorController.ReadFromFile", e);
			}
		}
		
		private void SetViewport()
		{
			Rect viewPort = reader.GetViewport();
			frame.SetNewRect(viewPort);
		}
		
		private void SetSize()
		{
			double w, h;
			// The size is applied only when the file contains one; otherwise the frame keeps its
			// current size.
			if (reader.GetSize(out w, out h))
			{
				frame.SetFinalNewRealSize(new Size(w, h));
			}
		}
		
		private void SetShapeIDsAndMaxZOrder()
		{
			uint maxShapeID;
			ulong maxZorder;
			
			reader.GetMaxShapeIDAndZOrder(out maxShapeID, out maxZorder);
			MaxShapeID = maxShapeID;
			frame.drawingStage.MaxZOrder = maxZorder;
		}
		
		/// <summary>
		/// Extra shapes go only into the dictionary, not onto the stage, so commands can still
		/// reference them. A failing shape is logged and skipped.
		/// </summary>
		private void ReadExtraShapes(ref Dictionary<uint, Shape> dic)
		{
			foreach(var shapeHolder in reader.EnumerateExtraShapes())
			{
				try
				{
					FromXMLFactory.AddShapeToDicOnly(shapeHolder, this, ref dic);
				}
				catch (Exception e)
				{
					Logger.Instance.WriteExceptionToLog("EditorController.AddShapes", e);
				}
			}
		}
		
		private void SetCommands(Dictionary<uint, Shape> shapesById)
		{
			// The history is rebuilt from the file: the max id is set before the commands are
			// added, and the current index only after all of them.
			history.Clear();
			
			SetMaxCommandID();
			Command cmd;
			string method;
			foreach(var cmdHolder in reader.EnumerateCommands())
			{
				try
				{
					cmd = null;
					method = cmdHolder.GetCommandName();
					// Names that match none of these branches leave cmd null and are skipped. A
					// command that throws is logged and the loop continues.
					if (method == "Crop")
					{
						cmd = CropCommand.FromXML(cmdHolder);
					}
					else if (method == "GeoChng")
					{
						cmd = GeometryChangedCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "Move")
					{
						cmd = MoveCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "ParChange")
					{
						cmd = ParameterChangeCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "Add")
					{
						cmd = ShapeAddCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "Del")
					{
						cmd = ShapeDeleteCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "TextSet")
					{
						cmd = TextSetCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "Z")
					{
						cmd = ZorderCommand.FromXML(cmdHolder, shapesById);
					}
					else if (method == "Resize")
					{
						cmd = ResizeCommand.FromXML(cmdHolder);
					}
					
					if (cmd != null)
					{
						history.DirectAddCommand(cmd);
					}
				}
				catch (Exception e)
				{
					Logger.Instance.WriteExceptionToLog("EditorController.AddShapes", e);
				}
			}
			
			SetCommandIndex();
		}
		
		private void SetMaxCommandID()
		{
			history.MaxCommandID = reader.GetMaxCommandID();
		}
		
		private void SetCommandIndex()
		{
			history.IndexAfterLastCommand = reader.GetCommandIndex();
		}
		
		/// <summary>
		/// Each shape is applied on its own try, so one bad entry does not stop the rest.
		/// </summary>
		private void AddShapes(ref Dictionary<uint, Shape> shapesById)
		{
			foreach(var shapeHolder in reader.EnumerateShapes())
			{
				try
				{
					FromXMLFactory.ApplyShape(shapeHolder, this, ref shapesById);
				}
				catch (Exception e)
				{
					Logger.Instance.WriteExceptionToLog("EditorController.AddShapes", e);
				}
			}
		}
		
		public void WriteToFile(PrivitixWriter theWriter)
		{
			// Collects the ids of shapes written in the shapes section; commands then receive this
			// list while they are written.
			List<uint> writtedIDs = new List<uint>();
			try
			{
				writer = theWriter;
				
				WriteViewPort();
				WriteSize();
				WriteShapes(ref writtedIDs);
				WriteCommands(ref writtedIDs);
			}
			catch (Exception e)
			{
				Logger.Instance.WriteExceptionToLog("EditorController.WriteToFile", e);
				// Unlike ReadFromFile, the exception is rethrown after logging, so the caller
				// learns that saving failed.
				throw;
			}
		}
		
		private void WriteViewPort()
		{
			Point TLPoint = new Point();
			Point BRPoint = new Point();
			
			frame.GetCurrentRect(out TLPoint, out BRPoint);
			
			writer.WriteViewport(TLPoint, BRPoint);
		}
		
		private void WriteSize()
		{
			if (frame.IsSizeSet)
			{
				writer.WriteSize(frame.FrameRealSize);
			}
		}
		
		private void WriteShapes(ref List<uint> writtenIDs)
		{
			writer.StartShapesSection(MaxShapeID, frame.drawingStage.MaxZOrder);
			
			frame.drawingStage.EnumerateShapes(ProcessShape, ref writtenIDs);
			
			writer.EndShapesSection();
		}
		
		/// <summary>
		/// A shape with a sibling also records that sibling's z-order as its parent; otherwise the
		/// parent is written as null.
		/// </summary>
		private void ProcessShape(ulong zorder, Shape shape, ref List<uint> writtedIDs)
		{
			ulong? parentZord = null;
            
			if (shape.sibling != null)
			{
				parentZord = frame.drawingStage.GetShapeZorder(shape.sibling);
			}
			
			writtedIDs.Add(shape.ShapeId);
			shape.WriteStateInXML(writer, zorder, parentZord);
		}
		
		private void WriteCommands(ref List<uint> writtedIDs)
		{
			// Commands fill this list with shapes they need that were not written in the shapes
			// section.
			List<Shape> hiddenShapesToWrite = new List<Shape>();
			writer.StartCommandsSection(history.MaxCommandID, history.IndexAfterLastCommand);
			
			history.EnumerateCommands(ProcessCommand, ref writtedIDs, ref hiddenShapesToWrite);
			
			// The extra section is written only when that list is non-empty. Those shapes are
			// written with z-order 0 and parent 0.
			if (hiddenShapesToWrite.Count > 0)
			{
				writer.StartExtraShapesSection();
				foreach(var shape in hiddenShapesToWrite)
				{
					shape.WriteStateInXML(writer, 0, 0);
				}
				writer.EndExtraShapesSection();
			}
			
			writer.EndCommandsSection();
		}
		
		private void ProcessCommand(Command cmd, ref List<uint> writtedIDs, ref List<Shape> shapestoWrite)
		{
			cmd.InnerWriteToXML(writer, ref writtedIDs, ref shapestoWrite);
		}
		
		/// <summary>
		/// Nothing is released here; the handlers attached in the constructor stay attached.
		/// </summary>
		public void Dispose()
		{
			
		}
	}
}
