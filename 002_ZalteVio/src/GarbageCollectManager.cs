/*
 * Logs how many GameObjects are loaded at start, then forces a garbage collection every frameFreq
 * frames.
 */
using UnityEngine;

internal class GarbageCollectManager : MonoBehaviour
{
	public int frameFreq = 30;

	private void Start()
	{
		MonoBehaviour.print(Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length + "of objects in sene");
	}

	private void Update()
	{
		if (Time.frameCount % frameFreq == 0)
		{
			System.GC.Collect();
		}
	}
}
