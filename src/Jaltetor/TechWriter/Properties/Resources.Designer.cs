namespace Jaltetor.TechWriter.Properties {
    
    
    /// <summary>
    /// The program's images, read from the PNG files of this folder, embedded as
    /// "Jaltetor.TechWriter.Properties.&lt;name&gt;.png". Each property returns a new bitmap.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal static class Resources {
        
        private static global::System.Drawing.Bitmap GetBitmap(string name) {
            return new global::System.Drawing.Bitmap(typeof(Resources), name + ".png");
        }
        
        internal static global::System.Drawing.Bitmap column_add_after {
            get {
                return GetBitmap("column_add_after");
            }
        }
        
        internal static global::System.Drawing.Bitmap column_add_before {
            get {
                return GetBitmap("column_add_before");
            }
        }
        
        internal static global::System.Drawing.Bitmap column_delete {
            get {
                return GetBitmap("column_delete");
            }
        }
        
        internal static global::System.Drawing.Bitmap copy {
            get {
                return GetBitmap("copy");
            }
        }
        
        internal static global::System.Drawing.Bitmap cut {
            get {
                return GetBitmap("cut");
            }
        }
        
        internal static global::System.Drawing.Bitmap paste {
            get {
                return GetBitmap("paste");
            }
        }
        
        internal static global::System.Drawing.Bitmap row_add_after {
            get {
                return GetBitmap("row_add_after");
            }
        }
        
        internal static global::System.Drawing.Bitmap row_add_before {
            get {
                return GetBitmap("row_add_before");
            }
        }
        
        internal static global::System.Drawing.Bitmap row_delete {
            get {
                return GetBitmap("row_delete");
            }
        }
        
        internal static global::System.Drawing.Bitmap table_edit {
            get {
                return GetBitmap("table_edit");
            }
        }
    }
}
