#pragma warning disable 1591

namespace TorriVo.Droid {
	
	
	/// <summary>
	///  Nunca debe editarse manualmente. 
	/// </summary>
	public partial class Resource {
		
		public partial class Transition {
			
			// aapt resource value: 0x7f130000
			public const int slide_in_left = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int slide_in_right = 2131951617;
			
			// aapt resource value: 0x7f130002
			public const int slide_out_left = 2131951618;
			
			// aapt resource value: 0x7f130003
			public const int slide_out_right = 2131951619;
			
			static Transition() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Transition() {
			}
		}

		
		public partial class Xml {
			
			// aapt resource value: 0x7f140000
			public const int image_share_filepaths = 2132017152;
			
			// aapt resource value: 0x7f140001
			public const int xamarin_essentials_fileprovider_file_paths = 2132017153;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
