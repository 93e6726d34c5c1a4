/*
 * Copies one component's state into another of the same runtime type by reflection, and adds a new
 * component filled from an existing one. Only members declared on the runtime type itself are
 * copied, both public and private, so inherited members are skipped.
 */
using System.Reflection;

namespace UnityEngine {
    public static class ComponentExtension {
        public static T GetCopyOf<T> (this Component comp, T other) where T : Component {
            System.Type type = comp.GetType ();
            // The runtime types must match exactly; even a subclass returns null.
            if (type != other.GetType ())
                return null; // type mis-match
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            PropertyInfo[] pinfos = type.GetProperties (flags);
            foreach (var pinfo in pinfos) {
                if (pinfo.CanWrite) {
                    // A failing getter or setter is swallowed, so the remaining properties are
                    // still copied.
                    try {
                        pinfo.SetValue (comp, pinfo.GetValue (other, null), null);
                    } catch { }
                }
            }
            FieldInfo[] finfos = type.GetFields (flags);
            foreach (var finfo in finfos) {
                finfo.SetValue (comp, finfo.GetValue (other));
            }
            return comp as T;
        }

        public static T CloneComponent<T> (this GameObject go, T toAdd) where T : Component {
            return go.AddComponent<T> ().GetCopyOf (toAdd) as T;
        }
    }
}
