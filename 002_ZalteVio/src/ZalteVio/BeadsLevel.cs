/*
 * Serializable pair of a points text asset and a main texture resource path for one bead level.
 */
using Rapid;
using UnityEngine;
 
namespace ZalteVio {

    [System.Serializable]
	public class BeadsLevel {
        public TextAsset PointsFile;
        public string MainTextureResourcePath;
	}
}
