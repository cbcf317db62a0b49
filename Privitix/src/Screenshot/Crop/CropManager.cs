/*
 * Runs a screen-crop session as one shared object. A current CropState decides whether a crop may
 * start, while the manager passes pointer moves, selection start, outlines and freezes to the crop
 * windows through events. Points are clamped to screenBounds first. When no selection is under
 * way, each position refresh also moves the magnifier and asks the state for a rectangle to
 * outline. Only one result callback is held at a time, and replacing or freeing it answers the old
 * one with an empty result. Cancelling unhooks and disposes every window and returns to a ready
 * state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Garsatra.Measure;

namespace Garsatra.Screenshot.Crop
{
	public sealed class CropManager : ICrop, ICropResponsible, ICancellable, IForceSquare
	{
		#region Initialize()

		// Initialize Singleton object
		class Supplementary
		{
			internal static readonly CropManager instance = new CropManager();
		}
		/// <summary>
		/// Being private, the constructor leaves Instance as the only way to reach the manager.
		/// </summary>
		private CropManager ()
		{
			currentState = new ReadyState(this);
		}
		
		public static CropManager Instance
		{
			get { return Supplementary.instance; }
		}
		
		#endregion
		
		#region ICrop implementation
		
		CropResultCallback callback;
		CropState currentState;

		/// <summary>
		/// The old state's Exit runs before the new state's Enter.
		/// </summary>
		public void ChangeState(CropState newState)
		{
			if (currentState != null)
				currentState.Exit();
			
			currentState = newState;
			currentState.Enter();
		}

		public void InitRun()
		{
			currentState.InitRun();
		}

		public void Start(CropResultCallback resultCallback)
		{
			// If the state cannot start, the caller is answered at once with an empty result and
			// no callback is kept.
			if (currentState.CanStart)
			{
				RegisterCallback(resultCallback);
				currentState.Start();
			}
			else
				resultCallback.Invoke(CropResult.EmptyResult);
		}

		#endregion
	
		#region Communicating with forms
		
		public bool isPositionSet = false;
		public Point currentPosition;
		public Point basePosition;
		public Point pureCurrentPosition;
		bool forcedSquare = false;
		
		public delegate void PointSetter(Point newPoint);
		public event PointSetter FromManagerToForms_RefreshPosition;
		public void OnRefreshPositionAndForceMouse(Point newPoint)
		{
			FitPointToScreen(ref newPoint);
			NativeHelper.SetCursorPos((int)newPoint.X, (int)newPoint.Y);
			OnRefreshPosition(newPoint);
		}
		
		public void OnRefreshPosition(Point newPoint)
		{
			FitPointToScreen(ref newPoint);
			// With no subscribed window, nothing is updated, not even isPositionSet.
			if (FromManagerToForms_RefreshPosition != null)
			{
				isPositionSet = true;
				// The unsquared point is kept here so ForceSquare and ReleaseForceSquare can redo
				// the position from the real pointer.
				pureCurrentPosition = newPoint;
				if (forcedSquare)
					newPoint = ForceSquare(newPoint);

				currentPosition = newPoint;
				// The magnifier takes coordinates relative to ScreenMeasures.Xmin and Ymin,
				// rounded: with Xmin -1920 and X 100.4 it gets 2020.
				MagnifierImage.Instance.SetNewPosition(new System.Drawing.Point((int)Math.Round(newPoint.X-ScreenMeasures.Xmin), (int)Math.Round(newPoint.Y-ScreenMeasures.Ymin)));
				FromManagerToForms_RefreshPosition(newPoint);

				if (!isSelecting)
				{
					Rect? rectToOutline = currentState.FindRectToOutline(newPoint);
					if (rectToOutline != null)
						OnOutline(rectToOutline ?? Rect.Empty, true);
					else
						OnOutline(Rect.Empty, false);
				}
			}
		}
		
		public event PointSetter FromManagerToForms_StartSelecting;
		public void OnStartSelecting(Point newPoint)
		{
			FitPointToScreen(ref newPoint);
			if (FromManagerToForms_StartSelecting != null)
			{
				isSelecting = true;
				basePosition = newPoint;
				FromManagerToForms_StartSelecting(newPoint);
			}
		}
		
		public delegate void OutlineSetter(Rect rectangle, bool performOutline);
		public event OutlineSetter FromManagerToForms_Outline;
		public void OnOutline(Rect outlineRect, bool doOutline)
		{
			if (FromManagerToForms_Outline != null)
				FromManagerToForms_Outline(outlineRect, doOutline);
		}
		
		public delegate void FreezeDelegate();
		public event FreezeDelegate FromManagerToForms_Freeze;
		public void OnFreeze()
		{
			if (FromManagerToForms_Freeze != null)
			{
				OnOutline(Rect.Empty, false);
				FromManagerToForms_Freeze();
			}
		}
		
		#endregion
		
		#region Position corrections
		
		public Int32Rect screenBounds;
		
		void FitPointToScreen(ref Point point)
		{
			int xMin = screenBounds.X;
			int yMin = screenBounds.Y;
			// The bounds are inclusive, so X 0 with Width 1920 gives xMax 1919.
			int xMax = screenBounds.X + screenBounds.Width - 1;
			int yMax = screenBounds.Y + screenBounds.Height - 1;

			if (point.X < xMin)
				point.X = xMin;
			if (point.X > xMax)
				point.X = xMax;
			if (point.Y < yMin)
				point.Y = yMin;
			if (point.Y > yMax)
				point.Y = yMax;
		}
		
		public bool IsPointInScreen(Point point)
		{
			// The upper edge here is X+Width, so 1920 counts as inside, though FitPointToScreen
			// would move it to 1919.
			bool isInScreen = point.X >= screenBounds.X && point.X <= screenBounds.X + screenBounds.Width &&
				point.Y >= screenBounds.Y && point.Y <= screenBounds.Y + screenBounds.Height;
			return isInScreen;
		}

		public bool isSelecting = false;
		
		Point ForceSquare(Point position)
		{
			if (isSelecting)
			{
				double newXDistance = position.X - basePosition.X;
				double newYDistance = position.Y - basePosition.Y;
				double newXDistanceAbs = Math.Abs(newXDistance);
				double newYDistanceAbs = Math.Abs(newYDistance);
				// The side is the shorter distance, keeping each sign. With base (100,100),
				// pointer (160,130) gives (130,130) and pointer (40,130) gives (70,130).
				double squareLength = Math.Min(newXDistanceAbs, newYDistanceAbs);

				Point result = new Point();
				result.X = basePosition.X + squareLength * Math.Sign(newXDistance);
				result.Y = basePosition.Y + squareLength * Math.Sign(newYDistance);
				
				FitPointToScreen(ref result);
				return result;
			}
			else
				return position;
		}
		
		public void ForceSquare()
		{
			forcedSquare = true;
			OnRefreshPosition(pureCurrentPosition);
		}
		
		public void ReleaseForceSquare()
		{
			forcedSquare = false;
			OnRefreshPosition(pureCurrentPosition);
		}
		
		/// <summary>
		/// Only the flag is cleared; the shown point stays squared until the next refresh.
		/// </summary>
		public void QuietlyReleaseForceSquare()
		{
			forcedSquare = false;
		}
		
		#endregion
		
		#region ICropResponsible implementation
		
		public void FreeCallback()
		{
			FreeCallbackIfNecessary();
		}

		public void RegisterCallback(CropResultCallback resultCallback)
		{
			FreeCallbackIfNecessary();
			this.callback = resultCallback;
		}

		public void SendResponse(CropResult result)
		{
			if (callback != null)
			{
				// The callback is cleared after one call, so later responses are dropped until a
				// new one is registered.
				callback.Invoke(result);
				callback = null;
			}
		}
		
		void FreeCallbackIfNecessary()
		{
			if (callback != null)
			{
				callback.Invoke(CropResult.EmptyResult);
				callback = null;
			}
		}
		
		#endregion
		
		#region ICancellable implementation
		
		public void CancelSelecting ()
		{
			FreeWindows();
			
			ChangeState(new ReadyState(this));
		}
		
		#endregion
		
		#region Cleaning
		
		public List<CropWindow> windows;
		
		public void FreeWindows()
		{
			if (windows != null)
			{
				foreach (var window in windows)
				{
					// Handlers are removed before closing so later events do not reach closed
					// windows.
					FromManagerToForms_Outline -= window.Outline;
					FromManagerToForms_RefreshPosition -= window.RefreshPosition;
					FromManagerToForms_StartSelecting -= window.StartSelecting;
					FromManagerToForms_Freeze -= window.Freeze;
					
					window.Stop();
					window.Close();
					window.Dispose();
				}
				windows.Clear();
				// Setting the list to null makes a second call do nothing.
				windows = null;
			}
		}
		
		#endregion
	}
}
