/*
 * Turns three-axis animation curves into encrypted text and back, clamps floats to [-1, 1], and
 * pins curve endpoints. PRIDALINCurveToString writes each key as comma-separated fields, joins the
 * three curves and encrypts them with a fixed key. DecodePRIDALINCurve decrypts with that same
 * key, splits the text and rebuilds each curve. It then sets ping-pong wrapping after the last key
 * and forces the first and last keys to (0,0) and (1,1). Both directions must agree on the key
 * string and the field order.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Globalization;

namespace PRIDALIN
{
	public static class GeneralExtension
	{
        #region Base 64/General/Animation Curve to string
        /// <summary>
        /// Clamps to [-1, 1]: 1.7 gives 1, -3 gives -1, and 0.4 comes back unchanged; NaN fails
        /// both tests and is returned as is.
        /// </summary>
        public static float Normalize(this float _value)
        {
            if (_value > 1) { return 1f; }
            if (_value < -1) { return -1f; }
            return _value;
        }
        /// <summary>
        /// The three curves are joined with newlines before encryption; DecodePRIDALINCurve splits
        /// on the same character and expects exactly three parts.
        /// </summary>
        public static string PRIDALINCurveToString(this PRIDALINAnimationCurve pridalinAnimationCurve)
        {
            string curve_X = CurveToString(pridalinAnimationCurve.Curve_X);
            string curve_Y = CurveToString(pridalinAnimationCurve.Curve_Y);
            string curve_Z = CurveToString(pridalinAnimationCurve.Curve_Z);
            return StringEncryptEditor.Encrypt (curve_X + "\n" + curve_Y + "\n" + curve_Z,"CURVE_ENCRYPTION_KEY");
        }
        static string CurveToString(this AnimationCurve animationCurve)
        {
            Keyframe[] keys = animationCurve.keys;
            string AnimationCurveString = "";
            for(int i = 0; i < keys.Length; i++)
            {
                // Each key ends with '$', so splitting leaves an empty last entry that DecodeCurve
                // skips. Floats are written and parsed with the invariant culture, so the decimal
                // separator never clashes with the field split.
                AnimationCurveString += keys[i].inTangent.ToString(CultureInfo.InvariantCulture) + "," + keys[i].outTangent.ToString(CultureInfo.InvariantCulture) + "," + keys[i].tangentMode.ToString(CultureInfo.InvariantCulture) + "," + keys[i].time.ToString(CultureInfo.InvariantCulture) + "," + keys[i].value.ToString(CultureInfo.InvariantCulture) + "$";
            }
            return AnimationCurveString;
        }

        /// <summary>
        /// Reads fields in the order CurveToString writes them: inTangent, outTangent, tangentMode,
        /// time, value. A field that does not parse throws, and an empty string yields a curve with
        /// no keys.
        /// </summary>
        static AnimationCurve DecodeCurve(this string data)
        {
            AnimationCurve animCurve = new AnimationCurve();
            string[] keys = data.Split(new char[] {'$' });
            // Stops before the last entry, which is the empty tail after the final '$'.
            for(int i = 0; i < keys.Length - 1; i++)
            {
                string[] vals = keys[i].Split(new char[] { ',' });
                Keyframe key = new Keyframe() {
                    inTangent=float.Parse(vals[0], CultureInfo.InvariantCulture),outTangent=float.Parse(vals[1], CultureInfo.InvariantCulture),tangentMode=int.Parse(vals[2], CultureInfo.InvariantCulture),
                    time=float.Parse(vals[3], CultureInfo.InvariantCulture),value=float.Parse(vals[4], CultureInfo.InvariantCulture)
                };
                animCurve.AddKey(key);
            }
            return animCurve;
        }
        public static PRIDALINAnimationCurve DecodePRIDALINCurve(this string data)
        {
            data = StringEncryptEditor.Decrypt(data, "CURVE_ENCRYPTION_KEY");
            // Text with fewer than three lines makes the curves[2] access below throw.
            string[] curves = data.Split(new char[] { '\n' });
            PRIDALINAnimationCurve pridalinAnimCurve = new PRIDALINAnimationCurve();
            pridalinAnimCurve.Curve_X = DecodeCurve(curves[0]);
            pridalinAnimCurve.Curve_Y = DecodeCurve(curves[1]);
            pridalinAnimCurve.Curve_Z = DecodeCurve(curves[2]);


            //Set their post wrap modes to PingPong
            pridalinAnimCurve.Curve_X.postWrapMode = WrapMode.PingPong;
            // Past the last key, the curves play back and forth rather than holding the end value.
            pridalinAnimCurve.Curve_Y.postWrapMode = WrapMode.PingPong;
            pridalinAnimCurve.Curve_Z.postWrapMode = WrapMode.PingPong;

            //corrects the capped curves
            CorrectThePRIDALINCurve(pridalinAnimCurve);

            return pridalinAnimCurve;
        }
        public static void CorrectThePRIDALINCurve(this PRIDALINAnimationCurve animCurve)
        {
            CorrectTheCurve(animCurve.Curve_X);
            CorrectTheCurve(animCurve.Curve_Y);
            CorrectTheCurve(animCurve.Curve_Z);
        }
        public static void CorrectTheCurve(this AnimationCurve curve)
        {
            //correct the bounds of the curve
            Keyframe[] keys = curve.keys;
            // A curve with no keys throws here, so an empty encoded curve fails decoding. With a
            // single key, index 0 and Length-1 are the same key, which ends at time 1, value 1.
            keys[0].value = 0;
            keys[0].time = 0;
            keys[keys.Length-1].value = 1;
            keys[keys.Length - 1].time = 1;
            // Keyframe is a struct and keys hands back an array, so the edits above only reach the
            // curve once the array is assigned back.
            curve.keys = keys;
        }
        #endregion
    }

}
