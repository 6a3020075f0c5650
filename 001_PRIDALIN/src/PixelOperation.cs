/*
 * Per-channel colour math: products, quotients, powers, a grayscale conversion and an x/(x+k) tone
 * map. The RGB variants either keep the input alpha or take an explicit one.
 */
using UnityEngine;

namespace PRIDALIN
{
	public static class PixelOperation
	{
        public static Color MultiplyRGBA(Color c1,Color c2)
        {
            return new Color(c1.r * c2.r, c1.g * c2.g, c1.b * c2.b, c1.a * c2.a);
        }

        public static Color MultiplyRGB(Color c1, Color c2,float alpha)
        {
            return new Color(c1.r * c2.r, c1.g * c2.g, c1.b * c2.b, alpha);
        }
        
        public static Color PowRGBA(this Color c1,float power)
        {
            
            // Color is a struct, so this copy leaves the argument untouched; the RGB-only version
            // below keeps c1's alpha.
            Color powR = c1;
            powR.r = Mathf.Pow(c1.r, power);
            powR.g = Mathf.Pow(c1.g, power);
            powR.b = Mathf.Pow(c1.b, power);
            powR.a = Mathf.Pow(c1.a, power);
            return powR;
        }

        public static Color PowRGB(this Color c1, float power)
        {

            Color powR = c1;
            powR.r = Mathf.Pow(c1.r, power);
            powR.g = Mathf.Pow(c1.g, power);
            powR.b = Mathf.Pow(c1.b, power);
            return powR;
        }
        public static Color GrayScale(this Color c1)
        {
            // Linearises each channel with a 2.2 gamma, sums them with Rec. 709 luminance weights,
            // then re-applies the gamma. White gives 1; pure green (0,1,0) gives 0.7152^(1/2.2),
            // about 0.86.
            float s_r = Mathf.Pow((0.2126f * Mathf.Pow(c1.r, 2.2f)) + (0.7152f * Mathf.Pow(c1.g, 2.2f)) + (0.0722f * Mathf.Pow(c1.b, 2.2f)), (1 / 2.2f));
            // Multiplying Color.white also scales alpha, so the original alpha is restored next.
            Color col = Color.white * s_r;
            col.a = c1.a;
            return col;
        }

        public static Color Subtract(Color c1,Color c2)
        {
            return c1 - c2;
        }

        public static Color Divide(Color c1,Color c2)
        {
            // A zero channel in c2 gives infinity or NaN in that channel, since float division
            // does not throw.
            return new Color(c1.r / c2.r, c1.g / c2.g, c1.b / c2.b, c1.a / c2.a);
        }

        public static Color Divide(Color c1, Color c2,float alpha)
        {
            return new Color(c1.r / c2.r, c1.g / c2.g, c1.b / c2.b, alpha);
        }
        
        public static Color ToneMapRGB(this Color c,float intensity)
        {
            Color res = c;
            res.r = c.r.ToneMap(intensity);
            res.g = c.g.ToneMap(intensity);
            res.b = c.b.ToneMap(intensity);
            return res;
        }
        public static Color ToneMapRGBA(this Color c, float intensity)
        {

            Color res = c;
            res.r = c.r.ToneMap(intensity);
            res.g = c.g.ToneMap(intensity);
            res.b = c.b.ToneMap(intensity);
            res.a = c.a.ToneMap(intensity);
            return res;
        }

        public static float ToneMap(this float _value,float intensity)
        {
            // This guards the case where _value + intensity is zero and returns the value instead
            // of dividing. Otherwise a value of 1 with intensity 1 gives 0.5, and 3 with intensity
            // 1 gives 0.75.
            if (intensity == -_value) { return _value; }
            return _value / (_value + intensity);
        }
	}
}
