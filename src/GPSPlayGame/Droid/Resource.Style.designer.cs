#pragma warning disable 1591

namespace GPSPlayGame.Droid {
	/// <summary>
	///  This file was automatically generated and should not be edited.
	/// </summary>
	public partial class Resource {
		public partial class Style {
			static Style () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}
			private Style () {}
		}
	}
}
#pragma warning restore 1591
