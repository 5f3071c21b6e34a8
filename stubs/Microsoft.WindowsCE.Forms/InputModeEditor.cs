// Stand-in for Microsoft.WindowsCE.Forms, the Windows CE device's input-panel API, which no package
// serves. It holds only the members that the program calls. This host has no input panel, so an
// input mode is accepted and nothing is switched.
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// Input modes of the device's input panel.
	/// </summary>
	public enum InputMode
	{
		Numeric
	}

	/// <summary>
	/// Sets the input panel's mode for a control.
	/// </summary>
	public static class InputModeEditor
	{
		/// <summary>
		/// Sets the input mode that the input panel takes while the control has focus.
		/// </summary>
		/// <param name="control">Control that takes input</param>
		/// <param name="mode">Input mode</param>
		public static void SetInputMode(Control control, InputMode mode)
		{
		}
	}
}
