#pragma warning disable 1591

namespace BravoLia.Runner.Android.Specific2 {
	[System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource () {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
		}
		
		public Resource () {
		}
		
		public partial class Attribute {
			
			static Attribute () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}
			
			private Attribute () {
			}
		}
	}
}
#pragma warning restore 1591
