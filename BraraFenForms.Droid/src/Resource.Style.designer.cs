#pragma warning disable 1591

namespace BraraFenForms.Droid
{
	/// <summary>
	/// Helper class that fetches and exposes resource IDs
	/// from the Android runtime.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
	public partial class Resource
	{
		/// <summary>
		/// IDs of application resources.
		/// </summary>
		public partial class Style
		{
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
