using System;

using UnityEngine;

using Rapid;
using Rapid.Xml;
using Rapid.IO;
using Rapid.Collections;

namespace Rapid.Unity
{
    /// <summary>
    /// Object used for containing a reference to a resource loaded in a resource package.
    /// </summary>
    /// <typeparam name="T">Type of resource, i.e. AudioResource, EffectResource, etc.</typeparam>
    public class ResourceReference<T> : IXmlSerializable, IObjectReference where T : class
    {
        #region (.   Properties   .)

        [Serialize]
        public string Id { get; set; }
        [SerializeIgnore]
        /// <summary>
        /// Provides access to the resource this reference currently points to.
        /// </summary>
        public T Resource { get; private set; }
        #endregion

        #region (.   IObjectReference   .)

        [SerializeIgnore]
        /// <summary>
        /// Set or get the resource this reference points to. It is recommended that these be set through the reference instead, to keep the ID is up to date.
        /// </summary>
        public object Object
        {
            get { return this.Resource; }
            set
            {
                if (value == null)
                {
                    this.Id = "";
                    Resource = null;
                    return;
                }
                else
                {
                    Resource = (T)value;
                    Id = GetResourceName(Resource);
                }
            }
        }

        public static string GetResourceName(object resource)
        {
            IResource lcl = resource as IResource;
            if (lcl != null) return lcl.Id;
#if !RAPID_NO_UTY
            UnityEngine.Object utyo = resource as UnityEngine.Object;
            if (utyo != null) return utyo.name;
#endif
            return null;
        }

        public Type ObjectType
        {
            get
            {
                // Special case, if resource is null
                if (this.Resource == null) return typeof(T);
                return this.Resource.GetType();
            }
        }

        public Type TargetType
        {
            get { return typeof(T); }
        }
        #endregion

        public bool IsInitialized
        {
            get { return (Resource != null); }
        }

        public bool Initialize(object sender)
        {
            if (String.IsNullOrEmpty(Id)) return false;
            else
            {
#if !RAPID_NO_UTY
                IResourcePackage pkg = sender as IResourcePackage;
                if (pkg != null)
                {
                    Resource = pkg.TryFindResource(Id) as T;
                }
                else
                {
                    Resource = ResourceDatabase.Current.TryFindResource(Id) as T;
                }
#endif
                return (Resource != null);
            }
        }

        public void Deserialized()
        {
            Initialize(null);
        }

        #region ( IXmlSerializable )

        public void FromXml(XmlNode node)
        {
            Id = node.GetAttribute("Id").Value;
            if (!String.IsNullOrEmpty(Id))
            {
#if !RAPID_NO_UTY
                Resource = ResourceDatabase.Current.TryFindResource(Id) as T;
#endif
            }
        }

        public XmlNode ToXml()
        {
            return new XmlNode("ResourceReference",
                new XmlAttribute("Id", Id)
                );
        }

        #endregion
    }
}
