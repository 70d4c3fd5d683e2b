namespace TorriVo.Droid {
    
    
    /// <summary>
    ///  Container for defined resources.
    /// </summary>
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
