/*
 * Exposes the images and the application icon stored in the assembly's embedded resources. Each
 * one is looked up by name through a single, lazily created ResourceManager, using the culture
 * held in Culture.
 */
namespace FenneRo.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first access and reused for every later lookup.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name is the namespace-qualified name of the resource file, and it
                    // must match the resource embedded in this class's assembly.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenneRo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // A null culture, which is the starting value, makes lookups use the current UI
                // culture.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap AddRemoveKeyframe {
            get {
                // When no resource has this name, GetObject returns null and the cast passes the
                // null through. A resource of another type makes the cast throw.
                object obj = ResourceManager.GetObject("AddRemoveKeyframe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon FenneRo {
            get {
                // Performs the same lookup, cast to Icon rather than Bitmap.
                object obj = ResourceManager.GetObject("FenneRo", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Bitmap NextKeyframe {
            get {
                // Each access fetches the object again from the manager; nothing is cached in a
                // field here.
                object obj = ResourceManager.GetObject("NextKeyframe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PreviousKeyframe {
            get {
                object obj = ResourceManager.GetObject("PreviousKeyframe", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap RightArrow {
            get {
                object obj = ResourceManager.GetObject("RightArrow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
