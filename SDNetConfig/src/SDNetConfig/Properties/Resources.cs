/*
 * Gives typed, static access to the images and the one sound embedded in this assembly's
 * resources. A single ResourceManager is created on first use and then cached. Every property asks
 * it for one entry by a fixed string key under the Culture setting, then casts the result to
 * Bitmap or, for the sound, returns the stream. Setting Culture before reading a property changes
 * which localized entry comes back; left null, lookups follow the current UI culture.
 */
namespace SDNetConfig.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Null until ResourceManager is first read, then reused for every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager _resourceManager;
        
        /// <summary>
        /// Passed to every lookup; null makes ResourceManager use the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        /// <summary>
        /// All members are static, so nothing here needs an instance; the constructor is internal
        /// and empty.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation without a lock: two threads arriving together may each build a
                // manager, and the last assignment wins; both read the same resources.
                if (object.ReferenceEquals(_resourceManager, null)) {
                    // The base name must match the embedded resources' full name, and
                    // typeof(Resources).Assembly ties the lookup to this assembly; a mismatch
                    // surfaces as MissingManifestResourceException on the first property read.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SDNetConfig.Properties.Resources", typeof(Resources).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            // Assigning Culture affects all later reads through every property, since they share
            // this one static value.
            set {
                _resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap bar1 {
            get {
                // GetObject returns null for a missing key and the cast then yields null rather
                // than throwing; an entry that is not a Bitmap throws InvalidCastException here.
                object obj = ResourceManager.GetObject("bar1", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bar2 {
            get {
                object obj = ResourceManager.GetObject("bar2", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The string key, not the property name, picks the entry, so renaming an entry means
        /// changing both together.
        /// </summary>
        internal static System.Drawing.Bitmap bt0003 {
            get {
                object obj = ResourceManager.GetObject("bt0003", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap bt0004 {
            get {
                object obj = ResourceManager.GetObject("bt0004", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CloseButDown {
            get {
                object obj = ResourceManager.GetObject("CloseButDown", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// CloseButDown1 is its own key, not a variant of CloseButDown that the manager picks.
        /// </summary>
        internal static System.Drawing.Bitmap CloseButDown1 {
            get {
                object obj = ResourceManager.GetObject("CloseButDown1", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CloseButFocus {
            get {
                object obj = ResourceManager.GetObject("CloseButFocus", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CloseButNor {
            get {
                object obj = ResourceManager.GetObject("CloseButNor", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap cz02 {
            get {
                object obj = ResourceManager.GetObject("cz02", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// cz021 and cz051 are separate entries from cz02 and cz05; the trailing digit is part of
        /// the key.
        /// </summary>
        internal static System.Drawing.Bitmap cz021 {
            get {
                object obj = ResourceManager.GetObject("cz021", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap cz04 {
            get {
                object obj = ResourceManager.GetObject("cz04", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap cz05 {
            get {
                object obj = ResourceManager.GetObject("cz05", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap cz051 {
            get {
                object obj = ResourceManager.GetObject("cz051", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Here the underscore is part of the key itself, unlike Snow_UI_Kit11, where the
        /// underscores stand for spaces.
        /// </summary>
        internal static System.Drawing.Bitmap foot_left {
            get {
                object obj = ResourceManager.GetObject("foot_left", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap foot_middle {
            get {
                object obj = ResourceManager.GetObject("foot_middle", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap foot_right {
            get {
                object obj = ResourceManager.GetObject("foot_right", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap head {
            get {
                object obj = ResourceManager.GetObject("head", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Lrbor {
            get {
                object obj = ResourceManager.GetObject("Lrbor", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Every Bitmap property repeats the same lookup and cast, so they differ only in their
        /// key.
        /// </summary>
        internal static System.Drawing.Bitmap MaxButDown {
            get {
                object obj = ResourceManager.GetObject("MaxButDown", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaxButFocus {
            get {
                object obj = ResourceManager.GetObject("MaxButFocus", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaxButFocus1 {
            get {
                object obj = ResourceManager.GetObject("MaxButFocus1", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaxButNor {
            get {
                object obj = ResourceManager.GetObject("MaxButNor", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MiniButDown {
            get {
                object obj = ResourceManager.GetObject("MiniButDown", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MiniButFocus {
            get {
                object obj = ResourceManager.GetObject("MiniButFocus", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MiniButNor {
            get {
                object obj = ResourceManager.GetObject("MiniButNor", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap RestButDown {
            get {
                object obj = ResourceManager.GetObject("RestButDown", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap RestButFocus {
            get {
                object obj = ResourceManager.GetObject("RestButFocus", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap RestButNor {
            get {
                object obj = ResourceManager.GetObject("RestButNor", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Snow_UI_Kit11 {
            get {
                // The key contains spaces, which the property name replaces with underscores; this
                // is the only key that differs from its property's name.
                object obj = ResourceManager.GetObject("Snow UI Kit11", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// steps0 to steps5 are six separate properties with no indexer, so a caller choosing one
        /// by number has to map that number to a property itself.
        /// </summary>
        internal static System.Drawing.Bitmap steps0 {
            get {
                object obj = ResourceManager.GetObject("steps0", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap steps1 {
            get {
                object obj = ResourceManager.GetObject("steps1", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap steps2 {
            get {
                object obj = ResourceManager.GetObject("steps2", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap steps3 {
            get {
                object obj = ResourceManager.GetObject("steps3", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap steps4 {
            get {
                object obj = ResourceManager.GetObject("steps4", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap steps5 {
            get {
                object obj = ResourceManager.GetObject("steps5", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap text_3 {
            get {
                object obj = ResourceManager.GetObject("text_3", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The top_ entries come in pairs ending 11 and 21, and each is a separate key.
        /// </summary>
        internal static System.Drawing.Bitmap top_left11 {
            get {
                object obj = ResourceManager.GetObject("top_left11", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap top_left21 {
            get {
                object obj = ResourceManager.GetObject("top_left21", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap top_middle11 {
            get {
                object obj = ResourceManager.GetObject("top_middle11", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap top_middle21 {
            get {
                object obj = ResourceManager.GetObject("top_middle21", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap top_right11 {
            get {
                object obj = ResourceManager.GetObject("top_right11", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap top_right21 {
            get {
                object obj = ResourceManager.GetObject("top_right21", _resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream wav_beep {
            get {
                // GetStream returns an UnmanagedMemoryStream, null if the key is absent, and
                // throws InvalidOperationException if the entry is not a stream; the caller owns
                // the returned stream and should dispose it.
                return ResourceManager.GetStream("wav_beep", _resourceCulture);
            }
        }
    }
}
