/*
 * Holds a color as alpha, hue, saturation and brightness, each a float meant to lie in 0..1, with
 * integer views scaled to 0..255, 0..360 and 0..100. Colors are built from a WPF RGB color, from
 * scaled floats or from integers, and ToRgbColor converts back with the six-sector HSB formula.
 * Equality and hashing treat hue 1 as 0, the same angle.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;
using ScW = System.Windows;
using System.Globalization;

namespace DevExpress.Wpf.Core.ColorSystems.Hsb {
    public class Color {
		const float MAX_BRIGHTNESS_VALUE = 100f;
		const float MAX_SATURATION_VALUE = 100f;
		const float MAX_HUE_VALUE = 360f;
        public float ScA;
        public float ScH;
        public float ScS;
        public float ScB;
		public int A {
			// Truncates rather than rounds, so ScA 0.999 reads as 254.
			get { return (int)(ScA * 255f); }
			set {
				if(value > 255) { ScA = 1.0f; return; }
				if(value < 0) { ScA = 0; return; }
				ScA = (float)value / 255f;
			}
		}
		public int H {
			get { return (int)(ScH * 360f); }
			set {
				if(value > MAX_HUE_VALUE) { ScH = 1.0f; return; }
				if(value < 0) { ScH = 0; return; }
				ScH = (float)value / MAX_HUE_VALUE;
			}
		}
		public int S {
			get { return (int)(ScS * MAX_SATURATION_VALUE); }
			set {
				if((float)value > MAX_SATURATION_VALUE) { ScS = 1.0f; return; }
				if(value < 0) { ScS = 0; return; }
				ScS = (float)value / MAX_SATURATION_VALUE;
			}
		}
		public int B {
			get { return (int)(ScB * MAX_BRIGHTNESS_VALUE); }
			set {
				if((float)value > MAX_BRIGHTNESS_VALUE) { ScB = 1.0f; return; }
				if(value < 0) { ScB = 0; return; }
				ScB = (float)value / MAX_BRIGHTNESS_VALUE;
			}
		}

        public static Color FromRgbColor(ScW.Media.Color rgbColor)
        {
            Color convertedColor = new Color();
            fConvertRgbToHsb(rgbColor, ref convertedColor);
            return convertedColor;
        }

        /// <summary>
        /// Clamps each argument on its own: (1.2, 0.5, -0.1, 0.3) gives 1, 0.5, 0, 0.3.
        /// </summary>
        public static Color FromScHsb(float scA, float scH, float scS, float scB)
        {
            Color convertedColor = new Color();
            if(scA > 1.0) convertedColor.ScA = 1f;
            else if(scA < 0) convertedColor.ScA = 0f;
            else convertedColor.ScA = scA;
            if(scH > 1.0) convertedColor.ScH = 1f;
            else if(scH < 0) convertedColor.ScH = 0f;
            else convertedColor.ScH = scH;
            if(scS > 1.0) convertedColor.ScS = 1f;
            else if(scS < 0) convertedColor.ScS = 0f;
            else convertedColor.ScS = scS;
            if(scB > 1.0) convertedColor.ScB = 1f;
            else if(scB < 0) convertedColor.ScB = 0f;
            else convertedColor.ScB = scB;
            return convertedColor;
        }


		/// <summary>
		/// Goes through the integer setters, so each value is clamped and scaled: (255, 180, 50,
		/// 100) gives ScA 1, ScH 0.5, ScS 0.5, ScB 1.
		/// </summary>
		public static Color FromHsb(int A, int H, int S, int B) {
			return new Color() {
				A = A,
				H = H,
				S = S,
				B = B 
			};
		}
		/// <summary>
		/// Brightness is the largest channel and saturation is the spread divided by it. Hue is a
		/// sector value in 0..6, chosen by which channel is largest, then divided by 6.
		/// </summary>
		protected static void fConvertRgbToHsb(ScW.Media.Color rgbColor, ref Color hsbColor) {
			float nMin = Math.Min(rgbColor.ScR, Math.Min(rgbColor.ScG, rgbColor.ScB));
			float nMax = Math.Max(rgbColor.ScR, Math.Max(rgbColor.ScG, rgbColor.ScB));
			hsbColor.ScB = nMax;
			// Grays leave hue unchanged and set saturation to 0 only when brightness is positive;
			// for black both keep their earlier values.
			if (nMin == nMax)
			{
				if (hsbColor.ScB > 0) hsbColor.ScS = 0f;
			}
			else
			{
				float nDelta = nMax - nMin;
				hsbColor.ScS = nDelta / nMax;
				// For RGB (1, 0.5, 0), delta is 1 and saturation is 1. Red is largest, so hue is
				// 0.5 / 1 = 0.5, then 0.5 / 6 ≈ 0.083, which H reads as about 30.
				if (rgbColor.ScR == nMax) hsbColor.ScH = (rgbColor.ScG - rgbColor.ScB)/nDelta;
				else if (rgbColor.ScG == nMax) hsbColor.ScH = 2 + (rgbColor.ScB - rgbColor.ScR)/nDelta;
				else hsbColor.ScH = 4 + (rgbColor.ScR - rgbColor.ScG)/nDelta;
				// Red largest with blue above green gives a negative value: (1, 0, 0.5) gives
				// -0.5, which wraps to 5.5, so hue ≈ 0.917.
				if (hsbColor.ScH < 0) hsbColor.ScH += 6;
				hsbColor.ScH /= 6;
			};
			// The input channels are floats with no bound applied here, so the results are clamped
			// back into 0..1.
			hsbColor.ScH = Math.Min(1f, Math.Max(0f, hsbColor.ScH));
			hsbColor.ScS = Math.Min(1f, Math.Max(0f, hsbColor.ScS));
			hsbColor.ScB = Math.Min(1f, Math.Max(0f, hsbColor.ScB));
			hsbColor.ScA = rgbColor.ScA;
		} 
        public ScW.Media.Color ToRgbColor() {
            ScW.Media.Color convertedColor;
			convertedColor = new System.Windows.Media.Color();
			convertedColor.ScA = ScA;
			// Mapping hue 1 to 0 keeps the sector index (int)(h*6) within 0..5 for hues in 0..1.
			float h = (ScH == 1f) ? 0 : ScH;
			if (ScS == 0f) {
				convertedColor.ScR = convertedColor.ScG = convertedColor.ScB = ScB;
				return convertedColor;
			}
			// f is the position inside the 60-degree sector; p, q and t are the floor, falling and
			// rising channel values. Hue 0.083 with saturation 1 and brightness 1 gives sector 0,
			// f 0.5, p 0 and t 0.5, so RGB (1, 0.5, 0).
			float f = h * 6 - (int)(h * 6);
			float p = ScB * (1 - ScS);
			float q = ScB * (1 - ScS * f);
			float t = ScB * (1 - ScS * (1 - f));
			switch ((int)(h * 6))
			{
				case 0:
					convertedColor.ScR = ScB;
					convertedColor.ScG = t;
					convertedColor.ScB = p;
					break;
				case 1:
					convertedColor.ScR = q;
					convertedColor.ScG = ScB;
					convertedColor.ScB = p;
					break;
				case 2:
					convertedColor.ScR = p;
					convertedColor.ScG = ScB;
					convertedColor.ScB = t;
					break;
				case 3:
					convertedColor.ScR = p;
					convertedColor.ScG = q;
					convertedColor.ScB = ScB;
					break;
				case 4:
					convertedColor.ScR = t;
					convertedColor.ScG = p;
					convertedColor.ScB = ScB;
					break;
				case 5:
					convertedColor.ScR = ScB;
					convertedColor.ScG = p;
					convertedColor.ScB = q;
					break;
			};
			return convertedColor;
        }

        /// <summary>
        /// Writes the raw 0..1 floats as A,H,S,B with two decimals and invariant culture, e.g.
        /// 1.00,0.50,0.25,0.75, so the text does not depend on the locale.
        /// </summary>
        public override string ToString()
        {
            StringBuilder resultBuffer = new StringBuilder();
			resultBuffer.Append(ScA.ToString("F2", CultureInfo.InvariantCulture));
            resultBuffer.Append(",");
			resultBuffer.Append(ScH.ToString("F2", CultureInfo.InvariantCulture));
            resultBuffer.Append(",");
			resultBuffer.Append(ScS.ToString("F2", CultureInfo.InvariantCulture));
            resultBuffer.Append(",");
			resultBuffer.Append(ScB.ToString("F2", CultureInfo.InvariantCulture));
            return resultBuffer.ToString();
        }

        /// <summary>
        /// Two nulls are equal and null never equals a color. All components other than hue need
        /// exact float equality.
        /// </summary>
        public static bool operator ==(Color color1, Color color2)
        {
			if (ReferenceEquals(color1, color2)) return true;
			if (ReferenceEquals(color1, null) || ReferenceEquals(color2, null)) return false;
			float h1 = (color1.ScH == 1) ? 0 : color1.ScH;
			float h2 = (color2.ScH == 1) ? 0 : color2.ScH;
			return color1.ScA == color2.ScA
				&& h1 == h2
				&& color1.ScS == color2.ScS
				&& color1.ScB == color2.ScB;
        }

        public static bool operator !=(Color color1, Color color2)
        {
            return !(color1 == color2);
        }

        /// <summary>
        /// Maps hue 1 to 0 like ==, so equal colors hash alike. unchecked lets the multiply-xor
        /// wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            float h = (ScH == 1) ? 0 : ScH;
            unchecked
            {
                return ((ScA.GetHashCode() * 397 ^ h.GetHashCode()) * 397 ^ ScS.GetHashCode()) * 397 ^ ScB.GetHashCode();
            }
        }

        public override bool Equals(object o)
        {
            if (o is Color)
            {
                Color tempColor = (Color)o;
                return this == tempColor;
            }
            return false;
        }
    }
}
