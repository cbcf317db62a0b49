using System.Windows;

namespace Garsatra.Screenshot.Crop
{
	/// <summary>
	/// One state of the crop run that CropManager moves through (ready, trying, selecting,
	/// holding on); context is the manager that owns it.
	/// </summary>
	public abstract class CropState
	{
		protected CropManager context;

		protected CropState(CropManager manager)
		{
			context = manager;
		}

		/// <summary>
		/// Whether Start may begin a selection now; when not, the caller gets an empty result.
		/// </summary>
		public virtual bool CanStart
		{
			get { return false; }
		}

		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
		}

		public virtual void InitRun()
		{
		}

		public virtual void Start()
		{
		}

		/// <summary>
		/// The rectangle to outline under a screen point, or null for none.
		/// </summary>
		public virtual Rect? FindRectToOutline(Point p)
		{
			return null;
		}
	}
}
