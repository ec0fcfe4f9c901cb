using Gen2Core;

namespace Gen2Controller
{
	/// <summary>
	/// The type of active item
	/// </summary>
	public enum ListItemMode
	{
		/// <summary>
		/// Normal is 0, so an unset field reads as Normal.
		/// </summary>
		Normal,
		External
	}
}
