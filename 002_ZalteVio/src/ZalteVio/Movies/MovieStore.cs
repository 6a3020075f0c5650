/*
 * A store screen that always reports IsPurchased as false and, once base.Awake has run, makes
 * itself reachable through the static Instance field.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Xml;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class MovieStore : StoreBase
    {
        public static MovieStore Instance;
        public StoreStartScreen StartScreen;

        public MovieStore()
        {
        }

        public override bool IsPurchased
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
        }
    }
}
