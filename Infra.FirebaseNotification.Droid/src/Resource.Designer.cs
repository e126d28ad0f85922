#pragma warning disable 1591

namespace Infra.FirebaseNotification.Droid {
	
	
	/// <summary>
	///  Aapt automatically generates this class. Do not edit.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.93")]
	public partial class Resource {
		public partial class Style {
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
