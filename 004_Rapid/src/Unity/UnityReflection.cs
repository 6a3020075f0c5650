/*
 * Caches Type objects for Unity and project types and classifies a type against two fixed tables.
 * IsUnityBasic checks membership in UnityValueTypes and IsUnityInternal checks InternalTypes, both
 * by exact Type equality. InitializeReferencesInComponents walks a GameObject's components, and
 * optionally its whole child hierarchy, calling LoadReferences with the given sender on each
 * component that implements IComponent.
 */
using System;
using UnityEngine;

namespace Rapid.Unity
{
    public static class UnityReflection
    {
        public static readonly Type UnitySerializeType = typeof(SerializeField);

        public static readonly Type Vector2Type = typeof(Vector2);
        public static readonly Type Vector3Type = typeof(Vector3);
        public static readonly Type Vector4Type = typeof(Vector4);
        public static readonly Type QuaternionType = typeof(Quaternion);
        public static readonly Type ColorType32 = typeof(Color32);
        public static readonly Type ColorType = typeof(Color);
        public static readonly Type RectType = typeof(Rect);
        public static readonly Type LayerType = typeof(Layer);
        public static readonly Type Aabb2Type = typeof(Aabb2);

        /// <summary>
        /// Aabb2 has its own Type field above but is not in this table, so IsUnityBasic returns
        /// false for it.
        /// </summary>
        public static readonly Type[] UnityValueTypes = {
            typeof(Vector2),
            typeof(Vector3),
            typeof(Vector4),
            typeof(Quaternion),
            typeof(Color32),
            typeof(Color),
            typeof(Rect),
            typeof(Layer)
        };

        public static readonly Type ObjectType = typeof(UnityEngine.Object);
        public static readonly Type GameObjectType = typeof(GameObject);
        public static readonly Type ComponentType = typeof(Component);

        public static readonly Type HingeJointSettingType = typeof(HingeJointSetting);

        /// <summary>
        /// Only exact matches count: a class derived from Component is not reported as internal by
        /// IsUnityInternal.
        /// </summary>
        public static readonly Type[] InternalTypes = {
            typeof(Component),
            typeof(HingeJointSetting)
        };

        public static readonly Type[] DefaultIncludes = {
            typeof(SerializeField)
        };

        public static readonly Type[] DefaultIgnoreFlags = {
            typeof(HideInInspector)
        };

        public static readonly Type ReferenceType = typeof(IObjectReference);

        /// <summary>
        /// The check compares Type objects directly, so related forms such as Vector3? (Nullable of
        /// Vector3) do not match.
        /// </summary>
        public static bool IsUnityBasic(Type type)
        {
            for (int i = 0; i < UnityValueTypes.Length; i++)
            {
                if (type == UnityValueTypes[i])
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsUnityInternal(Type type)
        {
            for (int i = 0; i < InternalTypes.Length; i++)
            {
                if (type == InternalTypes[i])
                {
                    return true;
                }
            }
            return false;
        }

        public static void InitializeReferencesInComponents(GameObject obj, bool recursive, object sender)
        {
            Component[] components = obj.GetComponents();
            for (int i = 0; i < components.Length; i++)
            {
                // Components that do not implement IComponent give null from the cast and are
                // skipped.
                var comp = components[i] as IComponent;
                if (comp == null) continue;
                comp.LoadReferences(sender);
            }
            // Each child is visited with recursive set to true, so the whole subtree below obj is
            // covered depth-first, with a parent's components loaded before its children's.
            if (recursive)
            {
                Transform trans = obj.transform;
                for (int i = 0; i < trans.childCount; i++)
                {
                    Transform child = trans.GetChild(i);
                    InitializeReferencesInComponents(child.gameObject, true, sender);
                }
            }
        }
    }
}
