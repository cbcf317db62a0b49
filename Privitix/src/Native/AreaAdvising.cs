namespace Garsatra.Native
{
	/// <summary>
	/// Advice that travels with a picture to the editor about the screen area it came from. The
	/// callers pass it on without setting anything, so it holds nothing yet.
	/// </summary>
	public class AreaAdvising
	{
	}
}
