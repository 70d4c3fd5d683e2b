#pragma warning disable 1591

namespace TorriVo.Droid
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource
    {
        static Resource()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

		public partial class Attribute
		{

			static Attribute ()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Attribute ()
			{
			}
		}
		public class Boolean
		{
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_embed_tabs = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_config_actionMenuItemAllCaps = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int config_materialPreferenceIconSpaceReserved = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int mtrl_btn_textappearance_all_caps = 2130968579;
			
			static Boolean ()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Boolean ()
			{
			}
		}
	

		public partial class Color
		{
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}
	

        
        public partial class Style {
            
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    

		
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
