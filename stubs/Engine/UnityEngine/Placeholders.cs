// Stand-in for what scenes, prefabs and Unity's serializer would have filled in: serialized fields, auto-filling placeholders, Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        internal static bool IsEngineType(Type t) { return t.Assembly == engine; }
        internal static bool NotSerialized(FieldInfo f) { return ((int)f.Attributes & 0x0080) != 0; } // FieldAttributes.NotSerialized, i.e. [NonSerialized]
        static int depth;

        // A blank, active, auto-filling child (RectTransform) under parent.
        internal static Transform BlankChild(Transform parent, string name)
        {
            bool asset = parent.go.isAsset;
            GameObject g = new GameObject(name, asset, true, true);
            g.tr.parentT = parent;
            parent.children.Add(g.tr);
            g.tr.m_LocalScale = Vector3.one;
            return g.tr;
        }

        // GetComponent of a missing type on an auto-filling object (CONTRACT: engine types always, a game type only on an object with no game component yet).
        internal static Component AutoAdd(GameObject g, Type type)
        {
            // Unity's GetComponent returns null for a missing type and never adds one; this helper
            // adds the component instead. It gives null only for a type that is not a concrete,
            // non-generic Component, or for a game type when a live game component is already on
            // the object.
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
            if (!IsEngineType(type) && g.components.Any(c => !c.destroyed && !IsEngineType(c.GetType()))) return null;
            return Lifetime.AddComponent(g, type, true);
        }

        // Serialized fields as Unity's serializer sees them, declared in the game's (non-engine) classes.
        static readonly Dictionary<Type, FieldInfo[]> gameFields = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] SerializedGameFields(Type type)
        {
            FieldInfo[] result;
            if (gameFields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) list.Add(f);
            return gameFields[type] = list.ToArray();
        }
        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || Placeholders.NotSerialized(f)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return SerializableType(f.FieldType);
        }
        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t == typeof(object)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            if (IsEngineType(t) && t.IsValueType) return true; // Vector3, Color, ...
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        // Before Awake: null serialized fields get what a scene or prefab would have held (CONTRACT, "Placeholders").
        internal static void FillSerialized(Component c)
        {
            Type type = c.GetType();
            if (IsEngineType(type)) return;
            bool refs = c.go.autoFill && depth < 8;
            depth++;
            try
            {
                foreach (FieldInfo f in SerializedGameFields(type))
                    try
                    {
                        // Unity's serializer gives a serialized array or list an empty collection
                        // and leaves an unassigned object reference null. Here an array gets
                        // elements from PrefabTable whenever the table names the field. A list
                        // gets them only when refs is set. An array with no entry, or a list
                        // without refs or an entry, stays empty as in Unity.
                        if (f.GetValue(c) != null) continue;
                        Type ft = f.FieldType;
                        object v = null;
                        if (ft == typeof(string)) v = ""; // Unity's serializer leaves no serialized string null
                        else if (ft.IsArray)
                        {
                            // an array the table names: one part per element (a colour as "r g b a")
                            string entry;
                            Type et = ft.GetElementType();
                            string[] parts = PrefabTable.fields.TryGetValue(f.DeclaringType.Name + "." + f.Name, out entry) ? entry.Split('|') : new string[0];
                            Array a = Array.CreateInstance(et, parts.Length);
                            for (int i = 0; i < parts.Length; i++)
                            {
                                float[] rgba = et == typeof(Color) ? Array.ConvertAll(parts[i].Split(' '), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)) : null;
                                a.SetValue(rgba != null ? new Color(rgba[0], rgba[1], rgba[2], rgba[3]) : FromTable(c, parts[i], et), i);
                            }
                            v = a;
                        }
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            IList list = (IList)Activator.CreateInstance(ft);
                            string entry;
                            if (refs && PrefabTable.fields.TryGetValue(f.DeclaringType.Name + "." + f.Name, out entry))
                                foreach (string path in entry.Split('|')) list.Add(FromTable(c, path, ft.GetGenericArguments()[0]));
                            v = list;
                        }
                        else if (typeof(Object).IsAssignableFrom(ft))
                        {
                            // In Unity an unassigned reference stays null. Here, with refs set, it
                            // is taken from the table entry. With no entry, and when no game
                            // method stores into the field, it is made up by FillReference: the
                            // owner itself, an existing object of that type, or a blank child or
                            // component.
                            if (!refs) continue;
                            string entry;
                            if (PrefabTable.fields.TryGetValue(f.DeclaringType.Name + "." + f.Name, out entry)) v = FromTable(c, entry, ft);
                            else if (!AssignedInCode(f)) v = FillReference(c, f.Name, ft);
                        }
                        else if (ft == typeof(string)) v = "";      // Unity serializes a string as "", never null
                        else if (ft.IsClass) v = NewInstance(ft);
                        if (v != null) f.SetValue(c, v);
                    }
                    catch (Exception e) { Player.Report(new UnityException("filling " + type.Name + "." + f.Name + ": " + e.Message, e)); }
            }
            finally { depth--; }
        }

        static object FillReference(Component owner, string fieldName, Type ft)
        {
            if (ft == typeof(GameObject)) return ChildFor(owner, fieldName).go;
            if (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract) return null;
            if (!IsEngineType(ft))
            {
                // the scene's existing object of that type (the component being added counts); in a prefab, its own hierarchy
                if (ft.IsInstanceOfType(owner)) return owner;
                Component found = owner.go.isAsset
                    ? owner.transform.root.go.GetComponentsInChildren<Component>(true).FirstOrDefault(x => ft.IsInstanceOfType(x))
                    : (Component)Object.FindObjectOfType(ft);
                if (found != null) return found;
            }
            Transform child = ChildFor(owner, fieldName);
            if (ft == typeof(Transform) || ft == typeof(RectTransform)) return child;
            Component existing = child.go.components.FirstOrDefault(x => !x.destroyed && ft.IsInstanceOfType(x));
            return existing ?? Lifetime.AddComponent(child.go, ft, true);
        }

        static object FromTable(Component owner, string entry, Type ft)
        {
            if (entry.StartsWith("@")) return Resources.Load(entry.Substring(1), ft);
            Transform t = entry == "" ? owner.transform : owner.transform.Find(entry);
            if (t == null) return null;
            if (ft == typeof(GameObject)) return t.go;
            return typeof(Transform).IsAssignableFrom(ft) ? (object)t : t.go.GetComponent(ft);
        }

        // The field's blank object sits inside a blank holder of the same name ("<field>/<field>"): code like
        // `badgeText.transform.parent.gameObject.SetActive(false)` then hides the holder, not the owner.
        static Transform ChildFor(Component owner, string name)
        {
            Transform holder = owner.transform.Child(name) ?? BlankChild(owner.transform, name);
            return holder.Child(name) ?? BlankChild(holder, name);
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        // --- Fields the game's own code assigns (stfld/stsfld in a method that is not a constructor) ---
        static readonly Dictionary<Assembly, HashSet<(Module, int)>> assigned = new Dictionary<Assembly, HashSet<(Module, int)>>();
        static readonly Dictionary<short, OpCode> opcodes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        internal static bool AssignedInCode(FieldInfo f)
        {
            Assembly asm = f.DeclaringType.Assembly;
            HashSet<(Module, int)> set;
            lock (assigned)
                if (!assigned.TryGetValue(asm, out set)) assigned[asm] = set = ScanAssembly(asm);
            return set.Contains((f.Module, f.MetadataToken));
        }

        static HashSet<(Module, int)> ScanAssembly(Assembly asm)
        {
            HashSet<(Module, int)> set = new HashSet<(Module, int)>();
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type t in types)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    byte[] il;
                    try { MethodBody body = m.GetMethodBody(); il = body == null ? null : body.GetILAsByteArray(); } catch { il = null; }
                    if (il == null) continue;
                    int i = 0;
                    while (i < il.Length)
                    {
                        short v = il[i++];
                        if (v == 0xFE && i < il.Length) v = unchecked((short)(0xFE00 | il[i++]));
                        OpCode op;
                        if (!opcodes.TryGetValue(v, out op)) break;
                        if ((op == OpCodes.Stfld || op == OpCodes.Stsfld || op == OpCodes.Ldflda || op == OpCodes.Ldsflda) && i + 4 <= il.Length)
                        {
                            int token = BitConverter.ToInt32(il, i);
                            try
                            {
                                FieldInfo fi = m.Module.ResolveField(token, t.IsGenericType ? t.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null);
                                // ldflda counts for reference-type fields only: passed by ref, e.g. SetProperty(ref m_template, v)
                                if (op == OpCodes.Stfld || op == OpCodes.Stsfld || !fi.FieldType.IsValueType) set.Add((fi.Module, fi.MetadataToken));
                            }
                            catch { }
                        }
                        i += OperandSize(op, il, i);
                    }
                }
            return set;
        }

        static int OperandSize(OpCode op, byte[] il, int i)
        {
            switch (op.OperandType)
            {
                case OperandType.InlineNone: return 0;
                case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: return 1;
                case OperandType.InlineVar: return 2;
                case OperandType.InlineI8: case OperandType.InlineR: return 8;
                case OperandType.InlineSwitch: return 4 + 4 * BitConverter.ToInt32(il, i);
                default: return 4;
            }
        }
    }

    // Instantiate: clones the hierarchy and copies the serialized fields, remapping references inside the clone.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent = null, bool worldPositionStays = true)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
            if (srcGo == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) CopyScriptable((ScriptableObject)original, (ScriptableObject)copy);
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Lifetime.suspendActivation++;
            GameObject root;
            try
            {
                root = CloneTree(srcGo, null, map);
                root.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<object, object> kv in map.ToArray())
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
                root.tr.m_LocalPosition = srcGo.tr.position;
                root.tr.m_LocalRotation = srcGo.tr.rotation;
                if (parent != null) root.tr.SetParent(parent, worldPositionStays);
            }
            finally { Lifetime.suspendActivation--; }
            Lifetime.RefreshTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, false, src.autoFill, src.tr is RectTransform);
            g.layer = src.layer;
            g.SetActiveRaw(src.activeSelf);
            map[src] = g; map[src.tr] = g.tr;
            CopyFields(src.tr, g.tr, map);
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                if (n is Behaviour) Lifetime.behaviours.Add((Behaviour)n);
                map[c] = n;
            }
            foreach (Transform child in src.tr.children.ToArray()) if (!child.destroyed) CloneTree(child.go, g.tr, map);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] r;
            if (fieldCache.TryGetValue(type, out r)) return r;
            List<FieldInfo> list = new List<FieldInfo>(Placeholders.SerializedGameFields(type));
            // engine classes: every instance field not marked [NonSerialized]
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                if (Placeholders.IsEngineType(t))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!Placeholders.NotSerialized(f) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(src.GetType()))
            {
                object v;
                if (CopyValue(f.GetValue(src), f.FieldType, map, 0, out v)) f.SetValue(dst, v);
            }
        }

        // false = leave the destination's own value (events, types the serializer does not keep).
        static bool CopyValue(object v, Type declared, Dictionary<object, object> map, int level, out object result)
        {
            result = null;
            if (v == null) return !typeof(Events.UnityEventBase).IsAssignableFrom(declared);
            Type t = v.GetType();
            Object uo = v as Object;
            if (uo != null) { object m; result = map.TryGetValue(uo, out m) ? m : v; return true; }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) { result = v; return true; }
            if (v is Delegate || v is Events.UnityEventBase || level > 7) return false;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e; if (CopyValue(a.GetValue(i), t.GetElementType(), map, level + 1, out e)) n.SetValue(e, i); }
                result = n; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)v, n = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object x in l) { object e; CopyValue(x, et, map, level + 1, out e); n.Add(e); }
                result = n; return true;
            }
            if (t.IsValueType) { result = v; return true; }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            object copy = Placeholders.NewInstance(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Placeholders.NotSerialized(f) || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !Placeholders.IsEngineType(bt))) continue;
                    object e;
                    if (CopyValue(f.GetValue(v), f.FieldType, map, level + 1, out e)) f.SetValue(copy, e);
                }
            result = copy; return true;
        }

        static void CopyScriptable(ScriptableObject src, ScriptableObject dst)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (FieldInfo f in Placeholders.SerializedGameFields(src.GetType()))
            {
                object v;
                if (CopyValue(f.GetValue(src), f.FieldType, map, 0, out v)) f.SetValue(dst, v);
            }
        }
    }
}
