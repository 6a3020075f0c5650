/*
 * Keeps a reusable pool of hidden, persistent TweenController objects that animate transforms,
 * plus a table of named curves. CacheAnimation2D must be called first: it pre-fills the pool,
 * capped at 30, and runs Init, which loads the curve table. DoAnimate takes a controller from the
 * pool, or makes one if the pool is empty, records it as active and configures it.
 * DeactivateAndAddToPool and StopAndRemoveAllAnimations move controllers from the active list back
 * to the pool. The pool, the active list and the curve table are static, so every caller shares
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace PRIDALIN
{
	public static class Animation2D
	{

		/// <summary>
		/// Selects which transform property a tween drives; the numeric value is what the
		/// controller sees.
		/// </summary>
		public enum AnimationMode : int
		{
			Position = 0,
			LocalPosition,
			EulerAngles,
			LocalEulerAngles,
			LocalScale,

			// The names the 002 games use; each animates the property of the mode it equals.
			ExponentialOut = Position, EaseTo = Position, MoveTo = Position, position = Position,
			Translate = Position, Global = Position, GLOBAL_POSITION = Position, SetTo = Position,
			Absolute = Position, fixedTime = Position, bezier = Position, Linear = Position,
			Constant = Position, ConstantVelocity = Position,
			Move = LocalPosition, ExponentialInOut_Local = LocalPosition, EaseInOut = LocalPosition,
			LocalAbsolute = LocalPosition, AddToCurrent = LocalPosition, Animate = LocalPosition,
			localPosition = LocalPosition, TranslateWithVector = LocalPosition, Local = LocalPosition,
			xReverse = LocalScale, ScaleTo = LocalScale, RoundCurve = LocalScale
		}

		/// <summary>
		/// Interpolation kinds offered for tweens; nothing in this class reads them.
		/// </summary>
		public enum AnimationType : int
		{
			LERP,
			SLERP,
			MOVETOWARDS,
			CURVE
		}

		/// <summary>
		/// Filled once by Init from TextAssets in PRIDALINData/AnimationData, keyed by asset name.
		/// </summary>
		static Dictionary<string,PRIDALINAnimationCurve> predefinedCurves = new Dictionary<string, PRIDALINAnimationCurve>();
		
		/// <summary>
		/// Throws KeyNotFoundException for an unknown name, and for every name until Init has run
		/// through CacheAnimation2D.
		/// </summary>
		public static PRIDALINAnimationCurve GetPRIDALINAnimationCurveOfName(string nameOfAnimation)
		{
			return predefinedCurves[nameOfAnimation];
		}

		/// <summary>
		/// Decodes each text asset under the resource folder into a curve and frees the asset
		/// afterwards. Dictionary.Add throws if two assets share a name, so this must run only
		/// once; the pool-initiated flag guarantees that.
		/// </summary>
		static void Init()
		{
			TextAsset[] myAnimationData = Resources.LoadAll<TextAsset>("PRIDALINData/AnimationData");

			for(int i=0 ; i < myAnimationData.Length ; i++)
			{
				var hashtable = myAnimationData[i].text;
				PRIDALINAnimationCurve tmpAIScurve = hashtable.DecodePRIDALINCurve();

				predefinedCurves.Add(myAnimationData[i].name, tmpAIScurve);

				Resources.UnloadAsset(myAnimationData[i]);
			}
		}

		static bool tweenControllerPoolInitiated = false ;
		static List<TweenController> pool = new List<TweenController>();
		static List<TweenController> activeAnimationsTweens = new List<TweenController>();
		#region AnimationFunctions

		/// <summary>
		/// Numbers each new controller's GameObject name, so the first is TweenController_1, then
		/// TweenController_2.
		/// </summary>
		static int Counter = 0;

		static TweenController CreateNew()
		{
			Counter++;
			GameObject testTween = new GameObject("TweenController_"+Counter);
			// Hidden from the hierarchy and kept across scene loads, so pooled controllers survive
			// scene changes.
			testTween.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(testTween);

			TweenController tweenCntrlr = testTween.AddComponent<TweenController>();
			return tweenCntrlr;
		}

		/// <summary>
		/// Reuses the oldest pooled controller first; an empty pool just grows by one new
		/// controller.
		/// </summary>
		static TweenController GetFromPool()
		{
			if(pool.Count>0)
			{
				TweenController tmp = pool[0];
				pool.RemoveAt(0);
				return tmp;
			}
			else
			{
				return CreateNew();
			}
		}

		public static void StopAndRemoveAllAnimations(this Transform transform)
		{
			// Walks backwards because DeactivateAndAddToPool removes entries from
			// activeAnimationsTweens during the loop.
			for(int i=activeAnimationsTweens.Count-1;i>=0;i--)
			{
				if(activeAnimationsTweens[i].objTransform == transform)
				{
					activeAnimationsTweens[i].DeactivateAndAddToPool();
				}
			}
		}

		public static void DeactivateAndAddToPool(this TweenController tweenCntrlr)
		{
			// The guard stops a controller from being pooled twice, which would let two animations
			// share it.
			if(pool.Contains(tweenCntrlr)) 
			{
				return ;
			}

			tweenCntrlr.enabled = false ;
			pool.Add( tweenCntrlr );
			// Cancels a pending delayed start, so a pooled controller cannot begin its old
			// animation later.
			tweenCntrlr.CancelInvoke("InitAnimationDelay");
			activeAnimationsTweens.Remove(tweenCntrlr);
		}

		static void CheckIfTweenControllerInitated_IfNotThenInitiate(int size)
		{
			if(!tweenControllerPoolInitiated)
			{
				tweenControllerPoolInitiated = true ;

				for(int i=0;i<size;i++)
				{
					// Each new controller goes straight into the pool disabled; it is never added
					// to the active list here.
					DeactivateAndAddToPool(CreateNew());
				}

				Init();
			}
		}

		/// <summary>
		/// Only the first call has any effect. For example, a size of 50 becomes 30 controllers,
		/// and later calls are ignored.
		/// </summary>
		public static void CacheAnimation2D(int size)
		{
			if(size>30)
			{
				size = 30 ;
			}

			CheckIfTweenControllerInitated_IfNotThenInitiate(size);
		}

		/// <summary>
		/// Copies every tween setting onto the controller before InitAnimation, so the controller
		/// starts with a full configuration.
		/// </summary>
		static void ActivateTweenController(this TweenController tweenCntrl , Transform objTransform , Vector3 to , Animation2D.AnimationMode animationMode , bool repeat , float delay , float timeLength , PRIDALINAnimationCurve pridalinAnimationCurve , Vector3 DeviationOfEachCoordinate)
		{
			tweenCntrl.objTransform = objTransform ;
			tweenCntrl.To = to ;
			tweenCntrl.animationMode = animationMode ;
			tweenCntrl.Repeat = repeat ;
			tweenCntrl.Delay = delay ;
			tweenCntrl.timeLength = timeLength ;
			tweenCntrl.pridalinAnimationCurve = pridalinAnimationCurve ;
			tweenCntrl.DeviationOfEachCoordinate = DeviationOfEachCoordinate ;
			tweenCntrl.InitAnimation();
		}

		public static void DoAnimate(this Transform myTransform , Vector3 to , Animation2D.AnimationMode animationMode , bool repeat , float delay , PRIDALINAnimationCurve pridalinAnimCurve , float LengthOfAnimation , Vector3 DeviationOfEachCoordinate)
		{
			TweenController cntrl = GetFromPool();

			// Recorded as active before it starts, so StopAndRemoveAllAnimations can find it.
			activeAnimationsTweens.Add( cntrl );

			ActivateTweenController(cntrl , myTransform , to , animationMode , repeat , delay , LengthOfAnimation , pridalinAnimCurve , DeviationOfEachCoordinate );
		}

		/// <summary>
		/// Uses Vector3.one as the per-axis deviation.
		/// </summary>
		public static void DoAnimate(this Transform myTransform , Vector3 to , Animation2D.AnimationMode animationMode , bool repeat , float delay , PRIDALINAnimationCurve pridalinAnimCurve , float LengthOfAnimation)
		{
			DoAnimate(myTransform , to , animationMode , repeat , delay , pridalinAnimCurve , LengthOfAnimation , Vector3.one);
		}

		/// <summary>
		/// Uses a length of 1 and a per-axis deviation of Vector3.one.
		/// </summary>
		public static void DoAnimate(this Transform myTransform , Vector3 to , Animation2D.AnimationMode animationMode , bool repeat , float delay , PRIDALINAnimationCurve pridalinAnimCurve)
		{
			DoAnimate(myTransform , to , animationMode , repeat , delay , pridalinAnimCurve , 1f);
		}
		#endregion AnimationFunctions
	
	}
}
