/*
 * A Unity component that a pool can manage, with a recycling rule: an instance can be reused only
 * while it is neither active nor reserved. Priority is fixed at 128 unless a subclass overrides
 * it.
 */
using System;
using Rapid.Xml;
using UnityEngine;


namespace Rapid.Unity
{
    [AddComponentMenu("Rapid/Generic/Pooled Object")]
    public class PooledObject : ComponentExtended, IPooled, IComponent, IXmlSerializable
    {
        #region prop

        public bool Reserved { get; set; }


        public virtual bool IsRecycable
        {
            get { return (!Active && !Reserved); }
        }


        public virtual byte Priority
        {
            get { return 128; }
        }

        #endregion



        #region ovr

        GameObject IComponent.gameObject
        {
            get { return base.gameObject; }
        }

        #endregion
    }
    
}
